/*
 * Hashes strings with SHA-256, keeps a per-installation identifier in isolated storage application
 * settings, fills {name} placeholders in templates and reports the package version. One lock
 * object guards both the shared hash object and the creation of the identifier. PopulateTemplate
 * calls GetInstallationId, so every filled template also gets that identifier.
 */
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using Platform.Diagnostics;
using Platform.Configuration;

namespace Platform
{
    internal class DataUtilities
    {
        private static LogCategory classLogger = new LogCategory(typeof(DataUtilities));

        /// <summary>
        /// Created on first use inside ComputeHash and reused afterwards; it is only touched while
        /// locObj is held.
        /// </summary>
        private static SHA256Managed shaManaged;

        /// <summary>
        /// Cache of the identifier; volatile so a value written by one thread is seen by others
        /// without taking the lock.
        /// </summary>
        private static volatile string installationId = null;

        private static object locObj = new object();

        public static string ComputeHash(string input)
        {
            var result = input;
            // Null, empty or whitespace input is returned unchanged rather than hashed.
            if (!String.IsNullOrWhiteSpace(input))
            {
                classLogger.Write(DiagnosticLogLevel.Verbose, "Beginning hash computation. ");

                byte[] encoded = Encoding.UTF8.GetBytes(input);
                byte[] hashBytes;
                // One hash object serves every thread, one call at a time (it keeps state while hashing).
                lock (locObj)
                {
                    if (shaManaged == null)
                    {
                        // as per remark from http://msdn.microsoft.com/en-us/library/system.security.cryptography.sha256managed.aspx?cs-save-lang=1&cs-lang=csharp#code-snippet-3
                        shaManaged = new SHA256Managed();
                    }

                    hashBytes = shaManaged.ComputeHash(encoded);
                }

                // Produces uppercase hex byte pairs joined by hyphens, so the 32-byte digest
                // becomes a 95-character string.
                result = BitConverter.ToString(hashBytes);
                classLogger.Write(DiagnosticLogLevel.Verbose, "Finished hash computation. ");
            }

            return result;
        }

        public static string GetInstallationId()
        {
            if (String.IsNullOrEmpty(installationId))
            {
                if (IsolatedStorageSettings.ApplicationSettings.Contains("InstallationID"))
                {
                    IsolatedStorageSettings.ApplicationSettings.TryGetValue<string>("InstallationID", out installationId);
                }

                if (String.IsNullOrEmpty(installationId))
                {
                    // Settings are checked again under the lock so two threads that both missed
                    // the cache do not each try to add the key; Add throws when the key already
                    // exists.
                    lock (locObj)
                    {
                        if (!IsolatedStorageSettings.ApplicationSettings.TryGetValue("InstallationID", out installationId))
                        {
                            // Format "N" gives 32 hex digits without hyphens. The value is stored
                            // in uppercase and saved at once so later runs read the same
                            // identifier.
                            installationId = Guid.NewGuid().ToString("N").ToUpperInvariant();
                            IsolatedStorageSettings.ApplicationSettings.Add("InstallationID", installationId);
                            IsolatedStorageSettings.ApplicationSettings.Save();
                        }
                    }
                }
            }

            return installationId;
        }

        /// <summary>
        /// Returns a string based on the template, replacing all the parameters with their specified value in the dictionary.
        /// </summary>
        /// <param name="template">The template.</param>
        /// <param name="parameters">The parameters.</param>
        /// <returns>The string.</returns>
        public static string PopulateTemplate(string template, IDictionary<string, string> parameters)
        {
            StringBuilder sb = new StringBuilder(template);
            if (parameters != null)
            {
                foreach (KeyValuePair<string, string> pair in parameters)
                {
                    // Each key is wrapped in braces; a key that does not appear in the template
                    // changes nothing.
                    sb.Replace("{" + pair.Key + "}", pair.Value);
                }
            }

            string instrumentationMuid = GetInstallationId();
            // Runs after the caller's pairs, so a supplied value that itself contains this
            // placeholder also receives the identifier; e.g.
            // "id={Platform_InstrumentationMuid}&q={q}" with q mapped to "x" becomes "id=" plus
            // the identifier plus "&q=x".
            sb.Replace("{Platform_InstrumentationMuid}", instrumentationMuid);
            return sb.ToString();
        }

        public static string GetAppVersionString()
        {
            return AppPackageManifest.Version;
        }
    }
}
