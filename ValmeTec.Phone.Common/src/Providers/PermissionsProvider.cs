/*
 * Works out the app's permissions by reading capability names from the app manifest, turning those
 * found in PermissionMap into Permission values, and appending three permissions that every result
 * carries. A mock variant returns a fixed list for design data.
 */
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Xml.Linq;
using Platform.Logging;
using ValmeTec.Phone.Common.Models;
using ValmeTec.Phone.Common.ViewModels;

namespace ValmeTec.Phone.Common.Providers
{
    public class PermissionsProvider : IPermissionsProvider
    {
        /// <summary>
        /// Resolved from the application container when the type is first initialized, so the
        /// container must be set up before PermissionsProvider is first used.
        /// </summary>
        private static ILoggingService classLogger = ApplicationService.Container.Resolve<ILoggingService, Type>(typeof(PermissionsProvider));

        public PermissionsProvider()
        {
        }

        public List<Permission> GetPermissions()
        {
            List<Permission> perms = new List<Permission>();

            List<string> processedCaps = new List<string>();
            // A failure while loading or reading the manifest is only logged; names gathered
            // before it, for example when a later Capability lacks a Name attribute, are still
            // mapped, and with none the result holds just the three fixed permissions.
            try
            {
                XDocument xDoc = XDocument.Load("WMAppManifest.xml");
                foreach (XElement caps in xDoc.Descendants("Capability"))
                {
                    string cap = caps.Attribute("Name").Value;
                    processedCaps.Add(cap);
                }

            }
            catch (Exception e)
            {
                // Manifest error
                classLogger.LogInfo(e.ToString());
            }

            foreach (string cap in processedCaps)
            {
                // Capability names with no entry in the map are skipped without notice.
                if (PermissionMap.capToPermMap.ContainsKey(cap))
                {
                    Permission p = PermissionMap.capToPermMap[cap];
                    perms.Add(p);
                }
            }

            // Now add the special permissions
            perms.Add(Permission.TileService);
            perms.Add(Permission.UpdateOnlyOnWiFi);
            perms.Add(Permission.Privacy);

            return perms;
        }
    }

    /// <summary>
    /// Used for Design Data
    /// </summary>
    public class MockPermissionsProvider : IPermissionsProvider
    {
        public List<Permission> GetPermissions()
        {
            return new List<Permission>()
            {
                Permission.LocationService,
                Permission.TileService,
                Permission.UpdateOnlyOnWiFi,
                Permission.Privacy
            };
        }
    }
}
