namespace Microsoft.SpeechService.Client.AppSearch
{
    /// <summary>
    /// Represents a matching entity with additional information.
    /// </summary>
    public sealed class LookupResult
    {
        /// <summary>
        /// Represents a matching entity with additional information.
        /// </summary>        
        /// <param name="matchingName">The name/alt_name of the matching entity.</param>
        /// <param name="matchingEntity">The matching entity itself</param>
        public LookupResult(string matchingName, ISearchableEntity matchingEntity)
        {
            MatchingName = matchingName;
            MatchingEntity = matchingEntity;
        }

        /// <summary>
        /// The matching name/alt_name of the matching entity
        /// </summary>
        public string MatchingName { get; private set; }

        /// <summary>
        /// The matching entity itself.
        /// </summary>
        public ISearchableEntity MatchingEntity { get; private set; }

        /// <summary>
        /// Results are equal when their entity Ids match, so two different matching names for the
        /// same entity count as one result.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null || !(obj is LookupResult))
            {
                return false;
            }
            LookupResult target = (LookupResult)obj;
            if (MatchingEntity == null || target.MatchingEntity == null)
            {
                // Two results without entities are equal to each other and to no result that has
                // one.
                return MatchingEntity == null && target.MatchingEntity == null;
            }
            return string.Equals(MatchingEntity.Id, target.MatchingEntity.Id);
        }

        public override int GetHashCode()
        {
            if (MatchingEntity != null && MatchingEntity.Id != null)
            {
                return MatchingEntity.Id.GetHashCode();
            }
            // This fallback hash matches the one from Equals only for the same instance.
            return base.GetHashCode();
        }
    }
}
