namespace Bravaza.Services.Analytics
{
    using System;
    using System.Text.RegularExpressions;

    /// <summary>
    ///     A Google Analytics UA Tracking ID used for unique rows.
    /// </summary>
    public struct TrackingIdentity
    {
        /// <summary>
        /// Accepts only "UA-", digits, "-", digits, for example "UA-12345-1". A value with
        /// surrounding whitespace or lowercase "ua" is rejected.
        /// </summary>
        private static readonly Regex TrackingIdMatch = new Regex("^UA-\\d+-\\d+$");

        private readonly string trackingId;

        /// <summary>Initializes a new instance of the <see cref="TrackingIdentity" /> struct.</summary>
        /// <param name="trackingId">The tracking id.</param>
        /// <exception cref="System.ArgumentException">
        ///     The tracking id must be in the format 'UA-XXXX-Y', where X is the account
        ///     number and Y is the property number. - trackingId
        /// </exception>
        public TrackingIdentity(string trackingId)
        {
            // Regex.IsMatch throws ArgumentNullException for a null id before this check can run.
            if (!TrackingIdMatch.IsMatch(trackingId))
            {
                throw new ArgumentException("trackingId");
            }

            this.trackingId = trackingId;
        }

        #region Interface Implementations

        /// <summary>Returns a <see cref="System.String" /> that represents this instance.</summary>
        /// <returns>A <see cref="System.String" /> that represents this instance.</returns>
        public override string ToString()
        {
            return trackingId;
        }

        /// <summary>Determines whether the specified <see cref="System.Object" /> is equal to this instance.</summary>
        /// <param name="obj">The object.</param>
        /// <returns><c>true</c> if the specified <see cref="System.Object" /> is equal to this instance; otherwise, <c>false</c>.</returns>
        public override bool Equals(object obj)
        {
            // Rejects null and non-TrackingIdentity objects. Boxed instances compare by their id
            // string.
            if (obj == null || !(obj is TrackingIdentity))
            {
                return false;
            }

            var tid = (TrackingIdentity)obj;
            // Ordinal and case-sensitive; default-constructed instances (a null id) are equal.
            return string.Equals(trackingId, tid.trackingId);
        }

        /// <summary>Returns a hash code for this instance.</summary>
        /// <returns>A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table.</returns>
        public override int GetHashCode()
        {
            // A default-constructed instance has a null id, which hashes to 0.
            return trackingId == null ? 0 : trackingId.GetHashCode();
        }

        #endregion
    }
}
