using System;
using System.Linq;

namespace Microsoft.SpeechService.Client.AppSearch
{
    /// <summary>
    /// Class that contains logic about how to apply each filter.
    /// </summary>
    public static class FilterHelper
    {
        /// <summary>
        /// Checks if searchable entity satifies the filter.
        /// </summary>
        /// <param name="entity">The entity to check.</param>
        /// <param name="filter">The filter to check agianst.</param>
        /// <returns>True if the entity satisfies the filter.</returns>
        public static bool DoesSatisfy(ISearchableEntity entity, Filter filter)
        {
            // Filter keys match regardless of case, and a null Key throws here.
            switch (filter.Key.ToLowerInvariant())
            {
                case "id":
                    {
                        return DoesSatisfy(entity.Id, filter.Value, filter.Type);
                    }
                case "name":
                    {
                        // A name filter passes if the main name or any alternative name satisfies
                        // it; with NotEquals, a single differing name is enough to pass.
                        return DoesSatisfy(entity.Name, filter.Value, filter.Type) ||
                            entity.AltNames.Where(altName => DoesSatisfy(altName, filter.Value, filter.Type)).Any();
                    }
                
                case "type":
                    {
                        return DoesSatisfy(entity.Type, filter.Value, filter.Type);
                    }

                // No one understands the filter because it has no meaning or the filter matcher doesn't know how to handle the filter.
                // (Basically, the filter passed in is junk and we should ignore it.)
                default:
                    {
                        // Unknown keys pass, so an unrecognized filter never excludes an entity.
                        return true;
                    }
            }
        }

        /// <summary>
        /// Checks the actual value against the expected one with the help of the filter type.
        /// </summary>
        /// <param name="actual">The actual value from the entity.</param>
        /// <param name="expected">The expected or models that we are trying match entities to.</param>
        /// <param name="filterType">How the actual value should be filtered against the expected value</param>
        /// <returns>True if the actual value metches the filter criteria.</returns>
        public static bool DoesSatisfy(string actual, string expected, FilterType filterType)
        {
            // A null on either side always fails, even for NotEquals, so an entity with a null Id
            // is never kept by an id filter.
            if (actual != null && expected != null)
            {
                switch (filterType)
                {
                    case FilterType.Equals:
                        return actual.Equals(expected, StringComparison.OrdinalIgnoreCase);
                    case FilterType.NotEquals:
                        return !actual.Equals(expected, StringComparison.OrdinalIgnoreCase);
                }
            }

            // Filter types other than Equals and NotEquals also fail.
            return false;
        }
    }
}
