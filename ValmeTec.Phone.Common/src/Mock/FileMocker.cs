namespace ValmeTec.Phone.Common.Mock
{
    using System;
    using System.IO;
    using System.Windows;
    using Microsoft.CSS.Core;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using Platform.Utilities;

    /// <summary>
    /// Creates objects from loaded files.
    /// </summary>
    public class FileMocker
    {
        /// <summary>
        /// Creates the model from text.
        /// </summary>
        /// <typeparam name="TModel">The type of the t model.</typeparam>
        /// <param name="text">The text.</param>
        /// <param name="settings">The settings.</param>
        /// <returns>The newly created model.</returns>
        public static TModel CreateFromJsonString<TModel>(string text, JsonSerializerSettings settings) where TModel : class
        {
            // The bare throw rethrows the original exception with its stack trace, so callers see
            // exactly the deserializer's error.
            try
            {
                var result = JsonNet.Deserialize<TModel>(text, settings);
                return result;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Creates the model from text.
        /// </summary>
        /// <typeparam name="TModel">The type of the t model.</typeparam>
        /// <param name="text">The text.</param>
        /// <returns>The newly created model.</returns>
        public static TModel CreateFromJsonString<TModel>(string text) where TModel : class
        {
            try
            {
                var result = JsonNet.Deserialize<TModel>(text);
                return result;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Creates from json file.
        /// </summary>
        /// <typeparam name="TModel">The type of the t model.</typeparam>
        /// <param name="filename">The filename.</param>
        /// <param name="settings">The settings.</param>
        /// <returns>The newly created model.</returns>
        public static TModel CreateFromJsonFile<TModel>(string filename, JsonSerializerSettings settings = null) where TModel : class
        {
            try
            {
                // The path is relative to the application package, so the file must be bundled
                // with the app. GetResourceStream returns null for an unknown path, and
                // resourceStream.Stream then throws NullReferenceException.
                var resourceStream = Application.GetResourceStream(new Uri(filename, UriKind.Relative));

                // using reader to read entire file in at once
                using (var reader = new StreamReader(resourceStream.Stream))
                {
                    // Disposing the reader also closes the resource stream. The whole file is read
                    // into one string before parsing.
                    return CreateFromJsonString<TModel>(reader.ReadToEnd(), settings);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Creates from json file.
        /// </summary>
        /// <typeparam name="TModel">The type of the t model.</typeparam>
        /// <param name="filename">The filename.</param>
        /// <returns>The newly created model.</returns>
        public static TModel CreateFromJsonFile<TModel>(string filename) where TModel : class
        {
            // A call without settings binds to this overload rather than the one with an optional
            // parameter, because C# prefers the candidate that needs no default arguments.
            try
            {
                var resourceStream = Application.GetResourceStream(new Uri(filename, UriKind.Relative));

                // using reader to read entire file in at once
                using (var reader = new StreamReader(resourceStream.Stream))
                {
                    return CreateFromJsonString<TModel>(reader.ReadToEnd());
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Creates the settings from converter.
        /// </summary>
        /// <param name="converter">The converter.</param>
        /// <returns>The settings to use with the converter.</returns>
        public static JsonSerializerSettings CreateSettingsFromConverter(JsonConverter converter)
        {
            // Each call returns a new settings object holding only the given converter, so callers
            // never share converter lists.
            var settings = new JsonSerializerSettings();
            settings.Converters.Add(converter);
            return settings;
        }

        /// <summary>
        /// Creates from json file.
        /// </summary>
        /// <param name="fileName">File containing the json.</param>
        /// <returns>The newly created model.</returns>
        public static JObject CreateFromJsonFile(string fileName)
        {
            var resourceStream = Application.GetResourceStream(new Uri(fileName, UriKind.Relative));
            using (var reader = new StreamReader(resourceStream.Stream))
            {
                // JObject.Parse requires a JSON object at the root; a root array or plain value
                // throws.
                return JObject.Parse(reader.ReadToEnd());
            }
        }

        /// <summary>
        /// Creates from css file.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <returns>The newly created css model.</returns>
        public static StyleSheet CreateFromCssFile(string fileName)
        {
            var resourceStream = Application.GetResourceStream(new Uri(fileName, UriKind.Relative));
            using (var reader = new StreamReader(resourceStream.Stream))
            {
                var parser = new CssParser();
                StyleSheet styleSheet = parser.Parse(reader.ReadToEnd(), false);
                return styleSheet;
            }
        }
    }
}
