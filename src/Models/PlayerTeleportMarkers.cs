/*
 * A data-contract record of one player's markers, keyed by world identifier.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TorreMex.UnrestrictedMineralPortals.Models;

[DataContract]
internal sealed class PlayerTeleportMarkers
{
    [DataMember(Order = 1)]
    public Dictionary<string, WorldTeleportMarkers> Worlds { get; set; } = new();
}
