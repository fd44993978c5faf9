/*
 * Builds the About screen data from several sources. It combines the app name passed to the
 * constructor, the version and author from the app manifest, the publisher resource, and link and
 * number strings from the Setting configuration dictionary.
 */
namespace ValmeTec.Phone.Common.Providers
{
    using System.Linq;
    using System.Xml.Linq;
    using ValmeTec.Phone.Common.Models;
    using ValmeTec.Phone.Common.ViewModels;
    using ValmeTec.Phone.Common.Resources;
    using Platform;

    public class AboutProvider : IAboutProvider
    {
        private string applicationName;

        public AboutProvider(string appName)
        {
            this.applicationName = appName;
        }

        public AboutSettingsData GetData()
        {
            // The manifest is loaded on every call. Its first App element must carry Version and
            // Author attributes, because First throws when none is found.
            var manifest = XDocument.Load("WMAppManifest.xml");
            var element = manifest.Descendants("App");
            string version = element.Attributes("Version").First().Value;
            string authorName = element.Attributes("Author").First().Value;

            string publisher = CommonResources.ApplicationPublisher;

            // All five values are read by key from the same Setting dictionary.
            string tou = ServicesAccessor.Configuration.GetDictionary("Setting").GetString("TermsOfUseLink");
            string privStatement = ServicesAccessor.Configuration.GetDictionary("Setting").GetString("PrivacyStatementLink");
            string thirdParty = ServicesAccessor.Configuration.GetDictionary("Setting").GetString("ThirdPartyAcknowledgementLink");
            string impressum = ServicesAccessor.Configuration.GetDictionary("Setting").GetString("ImpressumLink");
            string icpNumber = ServicesAccessor.Configuration.GetDictionary("Setting").GetString("ICPNumber");

            return new AboutSettingsData(
                this.applicationName,
                version,
                authorName,
                publisher,
                tou,
                privStatement,
                thirdParty,
                impressum,
                icpNumber);
        }
    }    
}
