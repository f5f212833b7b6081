/*
 * Serializable record of one saved teleport marker. It holds the name, position, rotation as the
 * four components of a quaternion, the world and owning player ids, and the creation time both as
 * a DateTime and as a Unix number. DataMember Order values fix the serialized member order.
 */
using System;
using System.Runtime.Serialization;

namespace TorreMex.UnrestrictedMineralPortals.Models
{
    [DataContract]
    internal sealed class TeleportMarker
    {
        [DataMember(Order = 1)]
        public string Name { get; set; } = string.Empty;

        [DataMember(Order = 2)]
        public float PositionX { get; set; }

        [DataMember(Order = 3)]
        public float PositionY { get; set; }

        [DataMember(Order = 4)]
        public float PositionZ { get; set; }

        /// <summary>
        /// RotationX through RotationW together form one quaternion and are only meaningful as a
        /// set of four.
        /// </summary>
        [DataMember(Order = 5)]
        public float RotationX { get; set; }

        [DataMember(Order = 6)]
        public float RotationY { get; set; }

        [DataMember(Order = 7)]
        public float RotationZ { get; set; }

        [DataMember(Order = 8)]
        public float RotationW { get; set; }

        [DataMember(Order = 9)]
        public string WorldId { get; set; } = string.Empty;

        [DataMember(Order = 10)]
        public string PlayerId { get; set; } = string.Empty;

        /// <summary>
        /// CreatedAt and CreatedAtUnix are separate members, so the serializer does not keep them
        /// in sync.
        /// </summary>
        [DataMember(Order = 11)]
        public DateTime CreatedAt { get; set; }

        [DataMember(Order = 13)]
        public long CreatedAtUnix { get; set; }
    }
}
