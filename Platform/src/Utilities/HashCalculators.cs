/*
 * Derives int hash codes from string forms of data: JSON text for a single object, and
 * concatenated HashCode property values for a list. Equal strings give equal codes, so content
 * that serializes or concatenates identically hashes identically.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Json;
using System.Text;

namespace Platform.Utilities
{
    /// <summary>
    /// This class is for providing methods for generating hash-codes for collections.
    /// </summary>
    public static class HashCalculators
    {
        public static int SerializeAndReturnHash<T>(T obj)
        {
            string serializedData = Serialize(obj);
            return serializedData.GetHashCode();
        }

        public static string Serialize<T>(T obj)
        {
            string serializedData = null;
            try
            {
                DataContractJsonSerializer jsonSerializer = new DataContractJsonSerializer(typeof(T));
                using (MemoryStream stream = new MemoryStream())
                {
                    jsonSerializer.WriteObject(stream, obj);
                    byte[] buffer = stream.ToArray();
                    serializedData = Encoding.UTF8.GetString(buffer, 0, buffer.Length);
                }
            }
            catch (Exception)
            {
                // Any serialization failure yields "{}", so all objects that fail to serialize
                // hash alike.
                serializedData = "{}";
            }

            return serializedData;
        }

        public static int CalculateListHash<T>(IList<T> items)
        {
            StringBuilder concatString = new StringBuilder();                        
            if( null != items && items.Count > 0 )
            {                    
                foreach (var item in items)
                {
                    // DeclaredOnly limits the lookup to a HashCode property declared on the item's
                    // own runtime type, not an inherited one; items without such a property add
                    // nothing.
                    PropertyInfo hashCodeProperty = item.GetType().GetProperty("HashCode", BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.Instance);
                    if (null != hashCodeProperty)
                    {
                        // Values are joined with no separator, so values 12 then 3, and 1 then 23,
                        // both give "123".
                        concatString.Append(hashCodeProperty.GetValue(item, null).ToString());
                    }
                }
                                
            }

            // A null or empty list hashes the empty string.
            return concatString.ToString().GetHashCode();
        }
    }
}
