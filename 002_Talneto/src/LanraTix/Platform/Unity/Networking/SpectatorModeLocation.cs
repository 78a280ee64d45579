/*
 * A value type that pairs a user ID with an integer location. It has value equality, a matching
 * hash, and a static pair of methods that turn it into bytes and back. The byte layout is a
 * presence flag, the ID string and the location, in that order.
 */
using System;
using System.IO;
using UnityEngine;

namespace Talneto.LanraTix.Platform.Unity.Networking
{
    [Serializable]
    public struct SpectatorModeLocation : IEquatable<SpectatorModeLocation>
    {
        /// <summary>
        /// The fields are readonly, so a value cannot change after construction and its hash code
        /// stays stable.
        /// </summary>
        readonly string userID;
        readonly int location;
        public string UserID => userID;
        public int Location => location;

        public SpectatorModeLocation(string userId, int location)
        {
            this.userID = userId;
            this.location = location;
        }
        public override bool Equals(object obj)
        {
            if (obj is SpectatorModeLocation)
            {
                SpectatorModeLocation otherSpectatorModeLocation = (SpectatorModeLocation)obj;
                return Equals(otherSpectatorModeLocation);
            }
            return false;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Combines the fields with seed 17 and multiplier 23; unchecked lets the
                // arithmetic wrap instead of throwing. A null ID contributes 0.
                int hash = 17;
                hash = hash * 23 + (userID != null ? userID.GetHashCode() : 0);
                hash = hash * 23 + location.GetHashCode();
                return hash;
            }
        }

        public override string ToString()
        {
            return $"User Location: {userID}-{location}";
        }

        public bool Equals(SpectatorModeLocation other)
        {
            return string.Equals(userID, other.userID) && location.Equals(other.location);
        }

        public static byte[] serialize(System.Object spectatorModeLocation)
        {
            // Anything that is not a SpectatorModeLocation, including null, is written as the
            // default value: a null ID and location 0.
            var value = spectatorModeLocation is SpectatorModeLocation typed ? typed : default;
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream))
            {
                // BinaryWriter cannot write a null string, so a flag comes first and lets
                // deserialize tell a null ID from an empty one. The layout is a bool, a
                // length-prefixed string, then a 4-byte int.
                writer.Write(value.userID != null);
                writer.Write(value.userID ?? string.Empty);
                writer.Write(value.location);
                writer.Flush();
                return stream.ToArray();
            }
        }

        public static System.Object deserialize(byte[] spectatorModeLocation_data)
        {
            using (var stream = new MemoryStream(spectatorModeLocation_data))
            using (var reader = new BinaryReader(stream))
            {
                // Reads in the same order as serialize writes; a false flag discards the
                // placeholder string and restores null.
                bool hasUserId = reader.ReadBoolean();
                string userId = reader.ReadString();
                int location = reader.ReadInt32();
                var spectatorModeLocation = new SpectatorModeLocation(hasUserId ? userId : null, location);
                return spectatorModeLocation;
            }
        }
    }
}
