/*
 * Wraps a list of configuration items that ParseItem builds in the order of a file item's
 * children; no children gives an empty list. The indexer and GetString index straight into the
 * list, so an index outside 0 to Count - 1 throws, while GetString returns null for an element
 * that is not a string item. Empty is shared by every lookup of a missing list.
 */
namespace Platform.Configuration
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Configuration object representing a list of configuration items.
    /// </summary>
    public sealed class ListConfigurationItem : IEnumerable<object>
    {
        /// <summary>
        /// The item read for a missing list.
        /// </summary>
        public static readonly ListConfigurationItem Empty = new ListConfigurationItem(new List<object>());

        public ListConfigurationItem(IList<object> value)
        {
            this.Value = value;
        }

        public IList<object> Value { get; private set; }

        public int Count
        {
            get { return this.Value.Count; }
        }

        public object this[int index]
        {
            get { return this.Value[index]; }
        }

        internal static ListConfigurationItem ParseItem(BinaryConfigurationFileItem fileItem)
        {
            // Each child goes through the same CreateConfigurationItem as dictionary children, so
            // lists and dictionaries can nest inside one another.
            return new ListConfigurationItem((fileItem.ChildItems ?? new BinaryConfigurationFileItem[0])
                .Select(BinaryConfigurationFileItem.CreateConfigurationItem).ToList());
        }

        public string GetString(int index)
        {
            StringConfigurationItem item = this.Value[index] as StringConfigurationItem;
            return item != null ? item.Value : null;
        }

        public IEnumerator<object> GetEnumerator()
        {
            return this.Value.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
