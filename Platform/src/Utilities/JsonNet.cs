using System;
using Platform.Diagnostics;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Platform.Utilities
{
    /// <summary>
    /// Contains methods for serializing and deserializing objects to JSON.
    /// </summary>
    public class JsonNet
    {
        private static LogCategory classLogger = new LogCategory(typeof(JsonNet));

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
                // Every "[]" in the text becomes null, including inside string values, so empty
                // arrays deserialize as null members and literal "[]" text is altered. A null
                // jsonString throws here and is logged and rethrown.
                jsonString = jsonString.Replace("[]", "null");
                return JsonConvert.DeserializeObject<T>(jsonString);
            }
            catch(System.Exception ex)
            {
                classLogger.Write(DiagnosticLogLevel.Exception, ex, "Json parsing error");
                // Unlike Json.Deserialize, failures are rethrown after logging, so callers must
                // handle exceptions.
                throw;
            }
        }

        /// <summary>
        /// Deserializes a JSON string into an instance of the specified type using settings.
        /// The jsonString must be a valid json representation of the specified type T.
        /// </summary>
        /// <typeparam name="T">The type of object to deserialize from the JSON string</typeparam>
        /// <param name="jsonString">The string containing the JSON object to deserialize.</param>
        /// <returns>The deserialized object typed as T or null if deserialization failed.</returns>
        public static T Deserialize<T>(string jsonString, JsonSerializerSettings settings) where T : class
        {
            try
            {
                // Same "[]" to null rewrite as the overload without settings, so both paths treat
                // empty arrays alike.
                jsonString = jsonString.Replace("[]", "null");
                return JsonConvert.DeserializeObject<T>(jsonString, settings);
            }
            catch (System.Exception ex)
            {
                classLogger.Write(DiagnosticLogLevel.Exception, ex, "Json parsing error with settings");
                throw;
            }
        }

        /// <summary>
        /// Creates JsonSerializationSettings
        /// </summary>
        /// <param name="converter">Converter to use in deserialization</param>
        /// <returns></returns>
        public static JsonSerializerSettings CreateSettingsFromConverter(JsonConverter converter)
        {
            JsonSerializerSettings settings = new JsonSerializerSettings();
            settings.Converters.Add(converter);
            return settings;
        }

        /// <summary>
        /// Parses the json string and returns a JObject instance.
        /// </summary>
        public static JObject Parse(string jsonString)
        {
            try
            {
                // JObject.Parse accepts only a JSON object; a top-level array or value throws and
                // is rethrown after logging.
                return JObject.Parse(jsonString);
            }
            catch (System.Exception ex)
            {
                classLogger.Write(DiagnosticLogLevel.Exception, ex, "Json parsing");
                throw;
            }
        }   
    }
}
