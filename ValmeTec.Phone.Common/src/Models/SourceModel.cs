/*
 * Data class describing a content source, with mock attributes on most fields. It also carries a
 * comparer that treats two sources as equal by Id when both have one, and by reference otherwise.
 */
using System;
using System.Collections.Generic;
using ValmeTec.Phone.Common.Mock;


namespace ValmeTec.Phone.Common.Models
{
    public class SourceModel
    {
        public SourceType Type { get; set; }

        /// <summary>
        /// A unique string for identifying this model.
        /// </summary>
        [Word]
        public string Name { get; set; }

        [Word]
        public string Id { get; set; }

        [Word]
        public string FeedName { get; set; }

        [Url]
        public string Logo { get; set; }

        [Url]
        public string CssUrl { get; set; }

        [Url]
        public string Banner { get; set; }

        [Sentence]
        public List<string> Categories { get; set; }

        [Sentence]
        public string Description { get; set; }

        [Word]
        public string Featured_hash { get; set; }

        [Word]
        public string Region { get; set; }

        [Sentence]
        public string RssFeeds { get; set; }

        [Sentence]
        public string RssNames { get; set; }

        /// <summary>
        /// Shared comparer instance, usable with Distinct or hashed collections of sources.
        /// </summary>
        public static IEqualityComparer<SourceModel> comparer = new SourceModelEqualityComparer();
    }

    internal class SourceModelEqualityComparer : IEqualityComparer<SourceModel>
    {
        public bool Equals(SourceModel b1, SourceModel b2)
        {
            // Example: Ids "abc" and "ABC" are equal under current-culture case-insensitive
            // comparison. If either Id is null, only the same instance counts as equal.
            if (b1.Id != null && b2.Id != null)
                    return b1.Id.Equals(b2.Id, StringComparison.CurrentCultureIgnoreCase);
            return b1 == b2;
        }

        public int GetHashCode(SourceModel s)
        {
            // The hash agrees with Equals: models with an Id hash by the case-insensitive Id, and
            // the others by their own default hash.
            if (s.Id == null)
                return s.GetHashCode();
            return StringComparer.CurrentCultureIgnoreCase.GetHashCode(s.Id);
        }
    }
}
