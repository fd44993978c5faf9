namespace Platform.Utilities
{
    using Platform.Diagnostics;
    using System;
    using System.IO;
    using System.IO.IsolatedStorage;
    using System.Security.Cryptography;
    using System.Threading.Tasks;
    using System.Xml;
    using System.Xml.Linq;
    using Windows.Storage;
    using Windows.Storage.Streams;

    /// <summary>
    /// Extension methods for the <see cref="XElement"/> class and <see cref="XDocument"/>.
    /// </summary>
    /// <remarks>
    /// Warning: When accessing xml elements and attributes read from catalog service or extram copyright notices, use the extension methods in this class instead
    /// of including "Value" in the path expression. If you use the "Value" property on an element or path expression that results in NULL it will throw an exception.
    /// If you use an element expression that results in null and pass it to an extension method in this class it will gracefully return null and will not throw an exception.
    /// Example: var str = catalogCategory.Element("x").Value will throw an exception is "x" is not present but var str = catalogCategory.ElementValueOrDefault("x", "blah") will not.
    /// </remarks>
    internal static class XmlExtensions
    {
        /// <summary>
        /// Gets the logger for this class.
        /// </summary>
        private static Platform.Diagnostics.LogCategory classLogger = new Platform.Diagnostics.LogCategory(typeof(XmlExtensions));

        /// <summary>
        /// Returns the value of the specified attribute in the given element, or a default value if the element or attribute does not exist.
        /// </summary>
        /// <param name="element">The parent element in which to search for the attribute.</param>
        /// <param name="attributeName">The name of the attribute for which to retrieve the value.</param>
        /// <param name="defaultValue">The default value to return if the parent element is null, or the attribute is not present.</param>
        /// <returns>The value in string format, else the default value.</returns>
        public static string AttributeValueOrDefault(this XElement element, XName attributeName, string defaultValue = "")
        {
            // A null element is treated like a missing attribute, so callers can chain
            // Element(...) lookups without checking each step.
            if (element != null)
            {
                var attr = element.Attribute(attributeName);
                if (attr != null)
                {
                    // An attribute that is present but empty returns the empty string, not the
                    // default value.
                    return attr.Value;
                }
            }

            // The default value comes back unchanged, so a null default gives a null result.
            return defaultValue;
        }

        /// <summary>
        /// Returns the value of the specified attribute in the given <see cref="XElement"/> object, or a default value
        /// if the element or attribute does not exist
        /// </summary>
        /// <param name="element">The parent element to search for the specified attribute name.</param>
        /// <param name="attributeName">The attribute whose value is requested.</param>
        /// <param name="defaultValue">The default value returned if the specified attribute is not found or the parent element is null.</param>
        /// <returns>The value of the attribute in int format, else the default value.</returns>
        public static Int32 AttributeInt32ValueOrDefault(this XElement element, XName attributeName, Int32 defaultValue = 0)
        {
            // This stays false unless TryParse succeeds, so a null element, a missing attribute,
            // or text that does not parse all give the default value.
            var isInt = false;

            Int32 int32 = 0;

            if (element != null)
            {
                // A missing attribute gives an empty string, which TryParse rejects. Text such as
                // "12a" or "3000000000" also fails here, so the default is returned instead of an
                // exception.
                isInt = Int32.TryParse(element.AttributeValueOrDefault(attributeName), out int32);
            }

            // The default is used only when parsing failed. A stored "0" still returns 0, not the
            // default.
            return isInt ? int32 : defaultValue;
        }

        /// <summary>
        /// Returns the value of the specified attribute in the given <see cref="XElement"/> object, or a default value
        /// if the element or attribute does not exist
        /// </summary>
        /// <param name="parentElement">The parent element to search for the specified child element name.</param>
        /// <param name="attributeName">The attribute whose value is requested.</param>
        /// <param name="defaultValue">The default value return if the specified attribute is not found or the parent element is null.</param>
        /// <returns>The value of the attribute in datetime format, else the default value.</returns>
        public static DateTime AttributeDateTimeOrDefault(this XElement parentElement, XName attributeName, DateTime defaultValue = default(DateTime))
        {
            var isDateTime = false;

            // The initial value is never returned. On failure the default is returned instead.
            DateTime dateTime = DateTime.MinValue;

            if (parentElement != null)
            {
                // DateTime.TryParse uses the current culture, so the same attribute text can parse
                // differently, or fail, on devices with different regional settings.
                isDateTime = DateTime.TryParse(parentElement.AttributeValueOrDefault(attributeName), out dateTime);
            }

            return isDateTime ? dateTime : defaultValue;
        }

        /// <summary>
        /// Returns the value of the specified child element in the given XML element, or a default value
        /// if the element or child element does not exist
        /// </summary>
        /// <param name="parentElement">The parent element to search for the specified child element.</param>
        /// <param name="childElementName">The name of the child element whose value is requested.</param>
        /// <param name="defaultValue">The default value returned if the child is not found or the parent element is null.</param>
        /// <returns>the specified child element in the given parent XML element, or a default value if the element or child element does not exist</returns>
        public static string ElementValueOrDefault(this XElement parentElement, XName childElementName, string defaultValue = "")
        {
            // A null parent gives the default, which lets calls chain through optional levels of
            // the tree.
            if (parentElement != null)
            {
                // Element returns only the first direct child with this name. Deeper descendants
                // and later duplicates are not looked at.
                var element = parentElement.Element(childElementName);

                if (element != null)
                {
                    // XElement.Value joins the text of all descendant nodes. For a child with
                    // nested elements the result is their combined text, and an empty child gives
                    // the empty string rather than the default.
                    return element.Value;
                }
            }

            return defaultValue;
        }

        /// <summary>
        /// Returns the value of the specified child element in the given XML element, or a default value
        /// if the element or child element does not exist
        /// </summary>
        /// <param name="parentElement">The parent element to search for the specified child element name.</param>
        /// <param name="childElementName">The child element whose value is requested.</param>
        /// <param name="defaultValue">The default value returned if the specified child is not found or the parent element is null.</param>
        /// <returns>The value of the child element in int format, else the default value.</returns>
        public static Int32 ElementInt32ValueOrDefault(this XElement parentElement, XName childElementName, Int32 defaultValue = 0)
        {
            var isInt = false;

            Int32 int32 = 0;

            if (parentElement != null)
            {
                // The string overload returns an empty string for a missing child, which fails to
                // parse and so falls back to the default.
                isInt = Int32.TryParse(parentElement.ElementValueOrDefault(childElementName), out int32);
            }

            return isInt ? int32 : defaultValue;
        }

        /// <summary>
        /// Returns the value of the specified child element in the given XML element, or a default value
        /// if the element or child element does not exist.
        /// </summary>
        /// <param name="parentElement">The parent element to search for the specified child element.</param>
        /// <param name="childElementName">The child element whose attribute value is requested.</param>
        /// <param name="defaultValue">The default value returned if the specified child is not found or the parent element is null.</param>
        /// <returns>The value of the child element in long format, else the default value.</returns>
        public static long ElementInt64ValueOrDefault(this XElement parentElement, XName childElementName, long defaultValue = 0)
        {
            var isInt64 = false;

            long int64 = 0;

            if (parentElement != null)
            {
                // Values beyond the Int32 range parse here. For example, "5000000000" returns
                // 5000000000, while the Int32 variant would return its default for the same text.
                isInt64 = long.TryParse(parentElement.ElementValueOrDefault(childElementName), out int64);
            }

            return isInt64 ? int64 : defaultValue;
        }

        /// <summary>
        /// Returns the value of the specified child element in the given XML element, or a default value
        /// if the element or child element does not exist.
        /// </summary>
        /// <param name="parentElement">The parent element to search for the specified child element.</param>
        /// <param name="childElementName">The child element whose attribute value is requested.</param>
        /// <param name="defaultValue">The default value returned if the specified child is not found or the parent element is null.</param>
        /// <returns>the value of the child element in datetime format, else the default value.</returns>
        public static DateTime ElementDateTimeOrDefault(this XElement parentElement, XName childElementName, DateTime defaultValue = default(DateTime))
        {
            bool isDateTime = false;

            DateTime dateTime = DateTime.MinValue;

            if (parentElement != null)
            {
                // Parsing depends on the current culture, as in the attribute variant.
                isDateTime = DateTime.TryParse(parentElement.ElementValueOrDefault(childElementName), out dateTime);
            }

            return isDateTime ? dateTime : defaultValue;
        }

        /// <summary>
        /// Returns the value of the specified child element in the given XML element, or a default value
        /// if the element or child element does not exist.
        /// </summary>
        /// <param name="parentElement">The parent element to search for the specified child element.</param>
        /// <param name="childElementName">The child element whose attribute value is requested.</param>
        /// <param name="defaultValue">The default value returned if the specified child is not found or the parent element is null.</param>
        /// <returns>the value of the child element in datetime offset format, else the default value.</returns>
        public static DateTimeOffset ElementDateTimeOffsetOrDefault(this XElement parentElement, XName childElementName, DateTimeOffset defaultValue = default(DateTimeOffset))
        {
            var isDateTime = false;
            // The initial value is never returned. On failure the default is returned instead.
            DateTimeOffset dateTime = default(DateTimeOffset);

            if (parentElement != null)
            {
                // Text without an offset is read as local time by DateTimeOffset.TryParse, so the
                // offset in the result depends on the device time zone.
                isDateTime = DateTimeOffset.TryParse(parentElement.ElementValueOrDefault(childElementName), out dateTime);
            }

            return isDateTime ? dateTime : defaultValue;
        }

        /// <summary>
        /// Returns the value of the specified child element in the given XML element, or a default value
        /// if the element or child element does not exist.
        /// </summary>
        /// <param name="element">The parent element to search for the specified child element value.</param>
        /// <param name="defaultValue">The default value returned if the specified child is not found or the parent element is null.</param>
        /// <returns>The value of the child element in Int32 format, else the default value.</returns>
        public static int Int32ValueOrDefault(this XElement element, int defaultValue = 0)
        {
            bool isInt = false;
            int int32 = 0;

            if (element != null)
            {
                // Unlike the other readers, this one parses the element's own text, not a named
                // child. Element.Value includes descendant text, so "<a>1<b>2</b></a>" is read as
                // "12".
                isInt = int.TryParse(element.Value, out int32);
            }

            return isInt ? int32 : defaultValue;
        }

        /// <summary>
        /// Returns the value of the specified child element in the given XML element, or a default value
        /// if the element or child element does not exist.
        /// </summary>
        /// <param name="parentElement">The parent element to search for the specified child element.</param>
        /// <param name="childElementName">The child element whose attribute value is requested.</param>
        /// <param name="defaultValue">The default value returned if the specified child is not found or the parent element is null.</param>
        /// <returns>The value of the child element in boolean format, else the default value.</returns>
        public static bool ElementBoolValueOrDefault(this XElement parentElement, XName childElementName, bool defaultValue = false)
        {
            bool isBool = false;
            bool value = default(bool);

            if (parentElement != null)
            {
                // bool.TryParse accepts only "True" or "False" (any letter case, surrounding
                // whitespace allowed). XML-style "1" or "0" fails and returns the default.
                isBool = bool.TryParse(parentElement.ElementValueOrDefault(childElementName), out value);
            }

            return isBool ? value : defaultValue;
        }

        /// <summary>
        /// Returns the value of the specified child element in the given XML element, or a default value
        /// if the element or child element does not exist.
        /// </summary>
        /// <param name="parentElement">The parent element to search for the specified child element.</param>
        /// <param name="childElementName">The child element whose attribute value is requested.</param>
        /// <param name="defaultValue">The default value returned if the specified child is not found or the parent element is null.</param>
        /// <returns>The value of the child element in double format, else the default value.</returns>
        public static double ElementDoubleValueOrDefault(this XElement parentElement, XName childElementName, double defaultValue = 0.0d)
        {
            bool isDouble = false;
            double value = default(double);

            if (parentElement != null)
            {
                // double.TryParse uses the current culture, so "1.5" can fail or be misread where
                // the decimal separator is a comma.
                isDouble = double.TryParse(parentElement.ElementValueOrDefault(childElementName), out value);
            }

            return isDouble ? value : defaultValue;
        }

        /// <summary>
        /// Writes the XML document to a file in the given folder.
        /// The document is first written to a temporary file, which is deleted
        /// after it has been copied to the target folder.
        /// </summary>
        /// <param name="document">XDocument to be written to file.</param>
        /// <param name="folder">Name of the folder to write the XML file to.</param>
        /// <param name="fileName">Name of the file to write the XML to to.</param>
        public static async Task SaveToFileAsync(this XDocument document, StorageFolder folder, string fileName)
        {
            //step 1: save the file to a temp folder to be atomic

            var tempFolder = ApplicationData.Current.TemporaryFolder;
            // A GUID is inserted between the base name and the extension, for example
            // "data-<guid>.xml". Two saves of the same name running at once then write to separate
            // temp files. GenerateUniqueName covers any remaining clash.
            var file = await tempFolder.CreateFileAsync(Path.GetFileNameWithoutExtension(fileName)  + "-" + Guid.NewGuid() + Path.GetExtension(fileName), CreationCollisionOption.GenerateUniqueName);
            IRandomAccessStream streamWrite = await file.OpenAsync(FileAccessMode.ReadWrite);
            // The writer must be disposed before the copy so all buffered output reaches the file.
            // Otherwise the target could receive a truncated document.
            using (Stream stream = streamWrite.AsStreamForWrite())
            {
                // Indenting affects only layout. The loader reads indented and unindented output
                // the same way.
                var settings = new XmlWriterSettings() { Indent = true };
                using (XmlWriter writer = XmlWriter.Create(stream, settings))
                {
                    document.WriteTo(writer);
                }
            }

            //step 2: copy to the target folder
            await file.CopyAsync(folder, fileName, NameCollisionOption.ReplaceExisting);

            //step 3: delete the temp file
            await file.DeleteAsync();
        }

        /// <summary>
        /// Load the XDocument from a file in the specified folder if it exists, otherwise
        /// return null.
        /// </summary>
        /// <param name="document">XDocument on which the extension method needs to be invoked upon.</param>
        /// <param name="folder">Name of the folder to load the XML file from.</param>
        /// <param name="fileName">Name of the file to load the XML from.</param>
        /// <returns>The loaded document, or null if the file is missing, empty or not valid XML.</returns>
        public async static Task<XDocument> LoadFromFileAsync(this XDocument document, StorageFolder folder, string fileName)
        {
            // This stays null when the file is missing, which leads to the null result below.
            StorageFile file = null;

            try
            {
                #region load file

                // first load from the cache folder
                file = await folder.GetFileAsync(fileName);
            }
            catch (FileNotFoundException)
            {
                // the file does not exist, so there is nothing to load
            }

            XDocument loadedDocument = null;
            // A missing file returns null rather than throwing, so callers must handle null.
            if (file != null)
            {
                // A zero-length file is skipped and yields null without being parsed, since an
                // empty stream is not valid XML.
                if ((await file.GetBasicPropertiesAsync()).Size > 0)
                {
                    //step 1: copy the file to temp folder
                    var tempFile = await file.CopyAsync(ApplicationData.Current.TemporaryFolder, Path.GetFileNameWithoutExtension(fileName) + "-" + Guid.NewGuid() + Path.GetExtension(fileName), NameCollisionOption.GenerateUniqueName);
                    //step 2: read the file from temp folder
                    using (Stream stream = await tempFile.OpenStreamForReadAsync())
                    {
                        try
                        {
                            // Parsing a temporary copy keeps the source file free for a concurrent
                            // save to replace it while the read is in progress.
                            loadedDocument = XDocument.Load(stream);
                        }
                        catch (XmlException ex)
                        {
                            //the file is not good. invalidate it
                            classLogger.WriteExceptionDelegate(() => ex.ToString());
                            file.DeleteAsync(StorageDeleteOption.PermanentDelete);
                        }
                    }
                    //step 3: delete the temp file
                    await tempFile.DeleteAsync();
                }
            }
            // The result is null if the file is missing, empty, or not well-formed XML. The
            // instance this method extends is not used.
            return loadedDocument;
            #endregion load file
        }
    }
}
