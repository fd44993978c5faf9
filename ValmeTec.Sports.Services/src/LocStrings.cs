/*
 * Looks up a resource string for the Resources culture; if the lookup throws, it returns the name
 * wrapped in hash marks, so "Title" becomes "#Title#".
 */
using ValmeTec.Sports.Services.Strings;

namespace ValmeTec.Sports.Services
{
    class LocStrings
    {
        internal static string GetString(string resource)
        {
            string match = string.Empty;
            try
            {
                match = Resources.ResourceManager.GetString(resource, Resources.Culture);
            }
            catch
            {
                match = "#" + resource + "#";
            }

            return match;
        }
    }
}
