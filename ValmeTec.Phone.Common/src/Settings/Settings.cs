using System;
using System.Collections.Generic;
using System.Linq;
using ValmeTec.Phone.Common.Utils;
using System.Globalization;

namespace ValmeTec.Phone.Common.Settings
{
    /// <summary>
    /// Settings Helper Methods
    /// </summary>
    public static class Settings
    {
        /// <summary>
        /// Items must never contain "$$", or one item would be split into two when read back.
        /// </summary>
        private static string[] delimiter = new string[] { "$$" };

        /// <summary>
        /// Gets the setting key for the given entity type e.g., Pin , Source etc.
        /// </summary>
        /// <param name="type">Entity Type e.g., Pins / Cohorts etc.</param>
        /// <returns>formated string value of the key</returns>
        public static string GetEntitySettingKey(EntityTypes type)
        {
            // A type that formats as "Pin" is stored under "PinList".
            return string.Format(CultureInfo.InvariantCulture, "{0}List", type);
        }

        /// <summary>
        /// Gets the setting key for the given entity item's meta data value
        /// </summary>
        /// <param name="id">entity item id</param>
        /// <param name="type">Entity Type e.g., Pins / Cohorts etc.</param>
        /// <returns>formated string value of the meta data key</returns>
        public static string GetEntityMetadataSettingKey(string id, EntityTypes type)
        {
            // The id is appended with no separator, e.g. "Pin" and "abc" give
            // "PinEntityMetaDataabc".
            return string.Format(CultureInfo.InvariantCulture, "{0}EntityMetaData{1}", type, id);
        }

        /// <summary>
        /// Removes the item from original value using delimter
        /// </summary>
        /// <param name="value">The value string that contains the item values delimtted</param>
        /// <param name="removeItem">Remove value string that need to be removed</param>
        /// <returns>returns updated value string</returns>
        public static string RemoveItemsFromCollection(string value, string removeItem)
        {
            List<string> valuesWithoutItem = new List<string>();
            // The value must not be null. Empty entries are dropped, so "a$$$$b" reads as "a" and
            // "b".
            string[] items = value.Split(Settings.delimiter, StringSplitOptions.RemoveEmptyEntries);
            foreach (string item in items)
            {
                // This match is ordinal and case-sensitive, and every matching entry is dropped,
                // not just the first.
                if (!item.Equals(removeItem))
                {
                    valuesWithoutItem.Add(item);
                }
            }
            return string.Join(Settings.delimiter[0], valuesWithoutItem);
        }

        /// <summary>
        /// Adds item to original value using delimter
        /// </summary>
        /// <param name="value">The value string that contains the item values delimtted</param>
        /// <param name="newItem">New value string that need to be added</param>
        /// <returns>returns updated value string</returns>
        public static string AddItemsToCollection(string value, string newItem)
        {
            string[] items = value.Split(Settings.delimiter, StringSplitOptions.RemoveEmptyEntries);
            foreach (string item in items)
            {
                if (item.Equals(newItem, StringComparison.OrdinalIgnoreCase))
                {
                    // The input is returned untouched, not rebuilt, when the item is already
                    // present ignoring case.
                    return value;
                }
            }
            // The new item is appended to the raw string, so "a$$b" plus "c" gives "a$$b$$c", and
            // an empty value gives "$$c". Readers drop the leading empty entry.
            List<string> valuesWithoutItem = new List<string>(new string[] { value, newItem });
            return string.Join(Settings.delimiter[0], valuesWithoutItem);
        }

        /// <summary>
        /// get the string array from the given delimtted value string
        /// </summary>
        /// <param name="value">The value string that contains the item values delimtted</param>
        /// <returns>splited item string array</returns>
        public static string[] GetItemsFromCollection(string value)
        {
            // An empty string yields an empty array. A null value throws.
            return value.Split(Settings.delimiter, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// Get delimtted string from the given array string
        /// </summary>
        /// <param name="items">items string array</param>
        /// <returns>delimtted string</returns>
        public static string GetCollectionFromItems(string[] items)
        {
            return string.Join(Settings.delimiter[0], items);
        }

        /// <summary>
        /// Get delimtted string from the given array string
        /// </summary>
        /// <param name="items">items string array</param>
        /// <returns>delimtted string</returns>
        public static string GetCollectionFromItems(IEnumerable<string> items)
        {
            return string.Join(Settings.delimiter[0], items);
        }
    }
}
