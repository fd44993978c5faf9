namespace ValmeTec.Phone.Common.Utils
{
    using System;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// The base Json converter allows using different converters based on property, not file type, unlike the Xml converter.
    /// </summary>
    /// <typeparam name="T">the base type.</typeparam>
    public abstract class JsonPropertyBasedTypeConverter<T> : JsonConverter
    {
        /// <summary>
        /// Determines whether the specified type can be converted.
        /// </summary>
        /// <param name="objectType">Type of the object. </param>
        /// <returns> A value indicating whether the specified type can be converted. </returns>
        public override bool CanConvert(Type objectType)
        {
            // Accepts T and any type assignable to it, such as subclasses or implementers.
            return typeof(T).IsAssignableFrom(objectType);
        }

        /// <summary>
        /// Reads a representation of an object from Json
        /// </summary>
        /// <param name="reader"> The json reader of this object </param>
        /// <param name="objectType"> The object type </param>
        /// <param name="existingValue"> The existing value </param>
        /// <param name="serializer"> the serializer </param>
        /// <returns> Gets the type of the object. </returns>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }

            // JObject.Load needs the reader on a start-object token; an array or scalar
            // here throws JsonReaderException.
            JObject jObject = JObject.Load(reader);
            // The subclass picks the concrete type from the loaded properties, and whatever it
            // returns is used as is.
            object objectTobeBuilt = this.GetTypedObject(objectType, jObject);
            return objectTobeBuilt;
        }

        /// <summary>
        /// Gets a value indicating whether this converter writes Json; writing uses the default serialization.
        /// </summary>
        public override bool CanWrite
        {
            get { return false; }
        }

        /// <summary>
        /// Writes a representation of an object to Json
        /// </summary>
        /// <param name="writer"> The json writer </param>
        /// <param name="value"> The object to be writen into Json </param>
        /// <param name="serializer"> the serializer </param>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // Writing has no type logic; the value goes to the serializer unchanged.
            serializer.Serialize(writer, value);
        }

        /// <summary>
        /// Gets the typed object based on the property within the contract.
        /// </summary>
        /// <param name="objectType">Type of the object.</param>
        /// <param name="jObject">The j object.</param>
        /// <returns>Gets the typed object.</returns>
        protected abstract object GetTypedObject(Type objectType, JObject jObject);
    }
}
