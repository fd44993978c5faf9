/*
 * Loads the app manifest packaged as a resource once and keeps the product ID, version and
 * publisher from its App element in static properties for the rest of the program to read. The
 * static constructor does the loading, so the values are filled in before any member of the class
 * is first used. When no resource stream is returned, all three properties keep their defaults:
 * Guid.Empty and null strings.
 */
using System;
using System.Windows;
using System.Windows.Resources;
using System.Xml;
using System.Net.Http;
using System.IO;
using Newtonsoft.Json;

namespace Platform.Configuration
{
    public static class AppPackageManifest
    {
        /// <summary>
        /// The runtime runs this once, before the first access to any static member, so readers
        /// never see values from a partly read manifest.
        /// </summary>
        static AppPackageManifest()
        {
            LoadPackageManifestFile();
        }

        public static Guid ProductID { get; set; }
        public static string Version { get; set; }
        public static string Publisher { get; set; }

        private static void LoadPackageManifestFile()
        {
            //WMAppManifest.xml is the default manifest file name for windows phones
            Uri manifestFile = new Uri("WMAppManifest.xml", System.UriKind.Relative);
            StreamResourceInfo manifestFileStreamInfo = Application.GetResourceStream(manifestFile);

            if (manifestFileStreamInfo != null)
            {
                using (XmlReader reader = XmlReader.Create(manifestFileStreamInfo.Stream))
                {
                    while (reader.Read())
                    {
                        if (reader.IsStartElement())
                        {
                            switch (reader.Name)
                            {
                                // Every App start element overwrites all three properties, so if
                                // the manifest held more than one, the last one read would win.
                                case "App":
                                    Version = reader["Version"];
                                    Guid productGuid = Guid.Empty;

                                    // When the attribute is missing or not a valid GUID, TryParse
                                    // fails and leaves productGuid as Guid.Empty instead of
                                    // throwing.
                                    Guid.TryParse(reader["ProductID"], out productGuid);

                                    ProductID = productGuid;
                                    Publisher = reader["Publisher"];
                                    break;
                            }
                        }
                    }
                }
            }
        }
    }
}
