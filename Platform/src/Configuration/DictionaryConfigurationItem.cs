/*
 * Wraps a string-keyed dictionary of configuration items. ParseItem builds the dictionary from a
 * BinaryConfigurationFileItem's children, with each child's value made by CreateConfigurationItem.
 * Each typed getter looks up the key and casts the result with as, so a missing key, a null key or
 * a value of another type gives the fallback instead of an exception. Because missing dictionaries
 * and lists fall back to the shared Empty instances, lookups can be chained to any depth.
 * Enumerating yields the raw key and item pairs.
 */
namespace Platform.Configuration
{
    using System.Collections;
    using System.Collections.Generic;

    /// <summary>
    /// Configuration object representing a dictionary of keyed configuration items.
    /// </summary>
    public sealed class DictionaryConfigurationItem : IEnumerable<KeyValuePair<string, object>>
    {
        /// <summary>
        /// The item read for a missing dictionary, so that lookups can be chained.
        /// </summary>
        public static readonly DictionaryConfigurationItem Empty = new DictionaryConfigurationItem(new Dictionary<string, object>());

        public DictionaryConfigurationItem(IDictionary<string, object> value)
        {
            this.Value = value;
        }

        /// <summary>
        /// Gets the configuration items (string, bool, int, list and dictionary items) by key.
        /// </summary>
        public IDictionary<string, object> Value { get; private set; }

        internal static DictionaryConfigurationItem ParseItem(BinaryConfigurationFileItem fileItem)
        {
            Dictionary<string, object> items = new Dictionary<string, object>();
            // A file item without children yields an empty dictionary. A repeated key keeps the
            // last child's item, because the indexer overwrites where Add would throw.
            foreach (BinaryConfigurationFileItem child in fileItem.ChildItems ?? new BinaryConfigurationFileItem[0])
            {
                items[child.Key] = BinaryConfigurationFileItem.CreateConfigurationItem(child);
            }

            return new DictionaryConfigurationItem(items);
        }

        public bool HasItem(string key)
        {
            return this.Value.ContainsKey(key);
        }

        public DictionaryConfigurationItem GetDictionary(string key)
        {
            // GetDictionary("a").GetInt32("b") gives 0 when "a" is absent. Every miss returns the
            // same Empty object, so nothing may be added to its Value.
            return this.Get<DictionaryConfigurationItem>(key) ?? Empty;
        }

        public ListConfigurationItem GetList(string key)
        {
            return this.Get<ListConfigurationItem>(key) ?? ListConfigurationItem.Empty;
        }

        public string GetString(string key, string defaultValue = null)
        {
            StringConfigurationItem item = this.Get<StringConfigurationItem>(key);
            // Values are not converted: a key that holds an Int32ConfigurationItem makes GetString
            // return defaultValue.
            return item != null ? item.Value : defaultValue;
        }

        public bool GetBool(string key, bool defaultValue = false)
        {
            BooleanConfigurationItem item = this.Get<BooleanConfigurationItem>(key);
            return item != null ? item.Value : defaultValue;
        }

        public int GetInt32(string key, int defaultValue = 0)
        {
            Int32ConfigurationItem item = this.Get<Int32ConfigurationItem>(key);
            return item != null ? item.Value : defaultValue;
        }

        private T Get<T>(string key) where T : class
        {
            object item;
            // A value of another type becomes null through the as cast, and the public getters
            // treat that null as absent.
            return key != null && this.Value.TryGetValue(key, out item) ? item as T : null;
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
        {
            return this.Value.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
