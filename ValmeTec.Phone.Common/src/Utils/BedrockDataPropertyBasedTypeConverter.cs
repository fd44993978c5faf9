namespace ValmeTec.Phone.Common.Utils
{
    using System;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// A Json converter for Bedrock Data
    /// </summary>
    public class BedrockDataPropertyBasedTypeConverter : JsonPropertyBasedTypeConverter<object>
    {
        /// <summary>
        /// Determines whether the specified type can be converted.
        /// </summary>
        /// <param name="objectType">Type of the object. </param>
        /// <returns> A value indicating whether the specified type can be converted. </returns>
        public override bool CanConvert(Type objectType)
        {
            // Narrower than the base: only members declared exactly as object, so typed members
            // deserialize normally.
            return typeof(object) == objectType;
        }

        /// <summary>
        /// Gets the typed object.
        /// </summary>
        /// <param name="objectType">Type of the object.</param>
        /// <param name="jObject">The j object.</param>
        /// <returns>Gets the typed object.</returns>
        protected override object GetTypedObject(Type objectType, JObject jObject)
        {
            try
            {
                var typeString = (string)jObject.Property("__type");
                // __type is removed before ToObject so it is not mapped onto the target.
                // "Foo:#Bar.Baz" becomes "Bar.Baz.Foo,Platform.Models", and a name without ":#" is
                // used whole.
                jObject.Remove("__type");

                var typeStringParts = typeString.Split(new[] { ":#" }, StringSplitOptions.None);
                string newType;
                if (typeStringParts.Length > 1)
                {
                    newType = typeStringParts[1] + "." + typeStringParts[0];
                }
                else
                {
                    newType = typeStringParts[0];
                }

                newType = newType + ",Platform.Models";
                return jObject.ToObject(Type.GetType(newType));
            }
            catch (Exception)
            {
            }

            // Any failure, such as a missing __type or a name Type.GetType cannot resolve, returns
            // the raw JObject, already without __type.
            return jObject;
        }
    }
}
