/*
 * Deserializes an XML string into an instance of T with XmlSerializer.
 */
using System;
using System.Net.Http;

using System.IO;
using System.Xml.Serialization;

namespace BackgroundServices.Utils
{
    public class XMLDeserializer<T>
    {
        /// <summary>
        /// Malformed XML, or a root element that doesn't map to T, makes XmlSerializer throw
        /// InvalidOperationException, which is rethrown here.
        /// </summary>
        public T Deserialize(string xml)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            StringReader reader = new StringReader(xml);
            T content = default(T);
            try
            {
                content = (T)serializer.Deserialize(reader);
                reader.Dispose();
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return content;
        }
    }
}
