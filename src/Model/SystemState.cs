using System.Linq;
using System.Collections.Generic;
using System;

namespace NationalInstruments.Skyline.SystemsStateManager.Model
{
    /// <summary>
    /// Systems State representation.
    /// </summary>
    public class SystemState : IEquatable<SystemState>
    {
        /// <summary>
        /// Systems State metadata.
        /// </summary>
        public SystemStateEntry Metadata { get; set; }

        /// <summary>
        /// Feeds associated with the Systems State.
        /// </summary>
        public IEnumerable<Feed> Feeds { get; set; }

        /// <summary>
        /// Packages associated with the Systems State.
        /// </summary>
        public IEnumerable<Package> Packages { get; set; }

        /// <summary>
        /// Flag to show if the Systems State contains atypical operations.
        /// </summary>
        public bool ContainsExtraOperations { get; set; }

        /// <summary>
        /// Test equality between two state objects
        /// </summary>
        /// <param name="other">State object to compare to</param>
        /// <returns>true if equal, false otherwise</returns>
        public bool Equals(SystemState other)
        {
            // Feeds and Packages are compared without regard to order. With equal counts, each
            // item occurring as often in both lists makes the lists equal, duplicates included.
            // Items are matched with the default equality of Feed and Package.
            return other != null &&
                Metadata.Equals(other.Metadata) &&
                Feeds.Count().Equals(other.Feeds.Count()) &&
                Feeds.All(feed => Feeds.Count(item => object.Equals(item, feed)) == other.Feeds.Count(item => object.Equals(item, feed))) &&
                Packages.Count().Equals(other.Packages.Count()) &&
                Packages.All(package => Packages.Count(item => object.Equals(item, package)) == other.Packages.Count(item => object.Equals(item, package))) &&
                ContainsExtraOperations.Equals(other.ContainsExtraOperations);
        }

        /// <summary>
        /// Test equality between this object and another
        /// </summary>
        /// <param name="obj">Object to compare to</param>
        /// <returns>true if equal, false otherwise</returns>
        public override bool Equals(object obj) => Equals(obj as SystemState);

        /// <summary>
        /// Compute a hash code for this object
        /// </summary>
        /// <returns>Hash code</returns>
        public override int GetHashCode()
        {
            // The multiplications are expected to overflow; unchecked makes them wrap around
            // instead of throwing OverflowException.
            unchecked
            {
                var hashCode = -1813451133;
                hashCode = hashCode * -1521134295 + EqualityComparer<SystemStateEntry>.Default.GetHashCode(Metadata);
                // The items' hashes are summed, so the hash does not depend on their order, as Equals.
                hashCode = hashCode * -1521134295 + (Feeds?.Aggregate(0, (sum, feed) => sum + EqualityComparer<Feed>.Default.GetHashCode(feed)) ?? 0);
                hashCode = hashCode * -1521134295 + (Packages?.Aggregate(0, (sum, package) => sum + EqualityComparer<Package>.Default.GetHashCode(package)) ?? 0);
                hashCode = hashCode * -1521134295 + ContainsExtraOperations.GetHashCode();
                return hashCode;
            }
        }
    }
}
