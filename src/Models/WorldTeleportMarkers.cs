/*
 * Serializable holder for a list of TeleportMarker entries; a newly constructed instance starts
 * with an empty list.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TorreMex.UnrestrictedMineralPortals.Models
{
    [DataContract]
    internal sealed class WorldTeleportMarkers
    {
        [DataMember(Order = 1)]
        public List<TeleportMarker> Markers { get; set; } = new List<TeleportMarker>();
    }
}
