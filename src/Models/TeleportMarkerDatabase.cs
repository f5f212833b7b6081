/*
 * Root serialized object for marker storage, mapping string keys to PlayerTeleportMarkers entries;
 * starts with an empty dictionary.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TorreMex.UnrestrictedMineralPortals.Models
{
    [DataContract]
    internal sealed class TeleportMarkerDatabase
    {
        [DataMember(Order = 1)]
        public Dictionary<string, PlayerTeleportMarkers> Players { get; set; } = new Dictionary<string, PlayerTeleportMarkers>();
    }
}
