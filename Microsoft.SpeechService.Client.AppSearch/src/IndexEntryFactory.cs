using System;
using System.Collections.Generic;

namespace Microsoft.SpeechService.Client.AppSearch
{
    /// <summary>
    /// An entry in an index. An entry has a key, which is the value that
    /// will be used for search, and an index into a collection of values, which
    /// represents the object to which this key refers. 
    /// 
    /// For example, suppose the index is a list of movie names. If the user
    /// were to search for "the godfather", the key would be "the godfather",
    /// and the ValueIndex would be the index of the complete movie name 
    /// "The Godfather: Part III" in the list of movies being searched.
    /// </summary>
    public static class IndexEntryFactory
    {
        public static IndexEntry Create(string key)
        {
            // -1 marks an entry that has no value index.
            return Create(key, -1);
        }

        public static IndexEntry Create(string key, int valueIndex)
        {
            return new IndexEntry { Key = key, ValueIndex = valueIndex };
        }
    }

    /// <summary>
    /// Comparer used by IndexEntry.
    /// </summary>
    internal class IndexEntryComparer : IComparer<IndexEntry>
    {
        /// <summary>
        /// Compares two IndexEntries for ordering.
        /// 
        /// Returns negative if x should come before y, 0 if it doesn't matter
        /// which one comes first, positive if y should come first.
        /// </summary>
        /// <param name="x">First entry to be compared.</param>
        /// <param name="y">Second entry to be compared.</param>
        /// <returns>Relative order of two entries.</returns>
        public int Compare(IndexEntry x, IndexEntry y)
        {
            // Ordering ignores case, so "Foo" and "foo" compare equal and their relative order
            // depends on the sort used.
            return String.Compare(x.Key, y.Key, StringComparison.OrdinalIgnoreCase);
        }
    }

}
