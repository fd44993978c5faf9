using Platform.Diagnostics;
using System;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;

namespace Platform.Utilities
{
    /// <summary>
    /// Contains methods for serializing and deserializing objects to JSON.
    /// </summary>
    [Obsolete]
    public class Json
    {
        /// <summary>
        /// Deserializes a JSON string into an instance of the specified type.
        /// If the JSON object is not of the correct type, the method will return null
        /// </summary>
        /// <typeparam name="T">The type of object to deserialize from the JSON string</typeparam>
        /// <param name="jsonString">The string containing the JSON object to deserialize.</param>
        /// <returns>The deserialized object typed as T or null if deserialization failed.</returns>
        public static T Deserialize<T>(string jsonString) where T : class
        {
            try
            {
                // A null jsonString throws inside GetBytes and is caught below, so null input
                // returns null rather than throwing.
                using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(jsonString)))
                {
                    return Deserialize<T>(stream);
                }
            }
            catch (System.Exception)
            {
                // Any failure, whether malformed JSON, a type mismatch or null input, is reported
                // as null, so callers cannot tell these cases apart.
                return null;
            }
        }

        /// <summary>
        /// Deserializes a JSON stream into an instance of the specified type.
        /// </summary>
        /// <typeparam name="T">The type of object to deserialize from the JSON stream</typeparam>
        /// <param name="stream">The stream containing the JSON object to deserialize</param>
        /// <returns>The deserialized object typed as T.</returns>
        public static T Deserialize<T>(Stream stream) where T : class
        {
            DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(T));
            // The "as" cast yields null when the stream holds a valid object of another type
            // instead of throwing.
            T result = serializer.ReadObject(stream) as T;
            return result;
        }

        /// <summary>
        /// Serializes an object to a JSON string.
        /// </summary>
        /// <typeparam name="T">The type of the source object to serialize.</typeparam>
        /// <param name="obj">The object to serialize.</param>
        /// <returns>A JSON serialized string containing the serialized object if serialization succeeds.
        ///          If serialization fails, the method returns an empty object '{}'.</returns>
        public static string Serialize<T>(T obj)
        {
            string stringObj = null;
            try
            {
                DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(T));
                using (MemoryStream stream = new MemoryStream())
                {
                    serializer.WriteObject(stream, obj);
                    byte[] buffer = stream.ToArray();
                    stringObj = Encoding.UTF8.GetString(buffer, 0, buffer.Length);
                }
            }
            catch (System.Exception)
            {
                // Callers always get a string; a failed write returns an empty JSON object, never
                // null or a partial document.
                stringObj = "{}";
            }
            return stringObj;
        }

        public static bool TryDeserialize(Type objType, string jsonString, out object obj)
        {
            obj = null;
            // Null or empty text is refused before any stream is created, so false here only means
            // there was no input.
            if (String.IsNullOrEmpty(jsonString)) { return false; }

            using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(jsonString)))
            {               
                // As in TrySerialize, parse errors are caught and reported as false.
                try
                {
                    obj = Deserialize(objType, stream);
                    return true;
                }
                catch (Exception)
                {
                    obj = null;
                    return false;
                }
            }
        }

        public static object Deserialize(Type objType, Stream stream)
        {
            DataContractJsonSerializer serializer = new DataContractJsonSerializer(objType);
            object result = serializer.ReadObject(stream);
            return result;
        }

        public static bool TrySerialize(Type objType, object obj, out string serializedValue)
        {
            serializedValue = null;

            try
            {
                DataContractJsonSerializer serializer = new DataContractJsonSerializer(objType);
                using (MemoryStream stream = new MemoryStream())
                {
                    serializer.WriteObject(stream, obj);
                    byte[] buffer = stream.ToArray();
                    serializedValue = Encoding.UTF8.GetString(buffer, 0, buffer.Length);
                    return true;
                }
            }
            catch (Exception)
            { }

            return false;
        }

        /// <summary>
        /// This method serializes a given object using Json.Serialize and returns
        /// a hash of the Json String to verify changes.
        /// Purpose: Cache the hash of the data and check if its changed
        /// </summary>
        /// <typeparam name="T">Type tehe data will take</typeparam>
        /// <param name="obj">Reference object to be serialized</param>
        /// <returns>The Hash of the Json for verification of chnages</returns>
        public static int SerializeAndReturnHash<T>(T obj)
        {
            string objData = Serialize(obj);
            // Because a failed Serialize returns "{}", every unserializable object hashes the
            // same. String hash codes are not stable across runtimes, so only compare hashes made
            // in the same process.
            return objData.GetHashCode();
        }
    }
}
