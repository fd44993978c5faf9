/*
 * Builds the view model for an about screen from one record supplied by an IAboutProvider. A
 * container extension resolves the panel, and its constructor copies the record into bindable
 * properties and plain URL fields. The version text goes through a localized format pattern, and
 * the title comes from resources. Five commands either open a stored URL in the phone's web
 * browser task or start the marketplace review task. Each link command reads its URL field when it
 * runs, not when it is created.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using ValmeTec.Phone.Common.Resources;
using ValmeTec.Phone.Common.Providers;
using Microsoft.Practices.Mobile.ContainerModel;
using Container = Microsoft.Practices.Mobile.ContainerModel.Container;
using Microsoft.Phone.Tasks;
using ValmeTec.Phone.Common.Utils;

namespace ValmeTec.Phone.Common.ViewModels
{
    public static class AboutSettingsPanelFactory
    {
        /// <summary>
        /// Resolution needs a registration for AboutSettingsPanel in this container; the
        /// IAboutProvider the constructor requires also comes from that container.
        /// </summary>
        public static AboutSettingsPanel CreateAboutSettingsPanel(this Container container)
        {
            return container.Resolve<AboutSettingsPanel>();
        }
    }

    public class AboutSettingsPanel : PanelBase
    {

        string appName;
        public string AppName
        {
            get { return appName; }
            set { SetProperty(ref appName, value, "AppName"); }
        }

        string version;
        public string Version
        {
            get { return version; }
            set { SetProperty(ref version, value, "Version"); }
        }

        string publisher;
        public string Publisher
        {
            get { return publisher; }
            set { SetProperty(ref publisher, value, "Publisher"); }
        }

        /// <summary>
        /// These are plain fields, so assigning them raises no change notification. The link
        /// commands read them at execution time, so a later assignment changes the target of the
        /// next tap.
        /// </summary>
        public string TermsOfUseUrl;
        public string PrivacyStatementUrl;
        public string RateAndReviewUrl;
        public string ThirdPartyAckUrl;

        string impressumUrl;
        public string ImpressumUrl
        {
            get { return impressumUrl; }
            set { SetProperty(ref impressumUrl, value, "ImpressumUrl"); }
        }

        string icpNumber;
        public string ICPNumber
        {
            get { return icpNumber; }
            set { SetProperty(ref icpNumber, value, "ICPNumber"); }
        }

        public RelayCommand NavigateToTermsOfUse
        {
            get;
            private set;
        }

        public RelayCommand NavigateToPrivacyStatement
        {
            get;
            private set;
        }

        public RelayCommand NavigateToRateAndReview
        {
            get;
            private set;
        }
        
        public RelayCommand NavigateToThirdPartyAck
        {
            get;
            private set;
        }

        public RelayCommand NavigateToImpressum
        {
            get;
            private set;
        }

        /// <summary>
        /// GetData is called once, synchronously, so changes in the provider's data after
        /// construction never reach this panel.
        /// </summary>
        public AboutSettingsPanel(IAboutProvider provider) : base(true)
        {
            var data = provider.GetData();

            this.AppName = data.AppName;
            // data.Version fills the resource pattern's placeholder using the UI culture; for
            // example, a pattern of "Version {0}" with "2.1" gives "Version 2.1".
            this.Version = string.Format(CultureInfo.CurrentUICulture, CommonResources.ApplicationVersion, data.Version);
            this.Publisher = data.Publisher;
            this.Title = CommonResources.TitleAbout;
            this.TermsOfUseUrl = data.TermsOfUse;
            this.PrivacyStatementUrl = data.PrivacyStatement;
            this.ThirdPartyAckUrl = data.ThirdPartyAck;
            this.ImpressumUrl = data.Impressum;
            this.ICPNumber = data.ICPNumber;

            // Every lambda ignores the command parameter and captures this, so the current field
            // value is used when the command runs.
            this.NavigateToTermsOfUse = new RelayCommand((p) => { NavigateToUrl(TermsOfUseUrl); });
            this.NavigateToPrivacyStatement = new RelayCommand((p) => { NavigateToUrl(PrivacyStatementUrl); });
            // Unlike the other four commands, this one opens no URL; it shows the marketplace
            // review task.
            this.NavigateToRateAndReview = new RelayCommand((p) => { LaunchRateTask(); });
            this.NavigateToThirdPartyAck = new RelayCommand((p) => { NavigateToUrl(ThirdPartyAckUrl); });
            this.NavigateToImpressum = new RelayCommand((p) => { NavigateToUrl(ImpressumUrl); });
        }

        /// <summary>
        /// new Uri(url) requires an absolute URI string; a null argument throws
        /// ArgumentNullException and a relative or malformed one throws UriFormatException, and
        /// either exception leaves this method through the calling command.
        /// </summary>
        public static void NavigateToUrl(string url)
        {
            WebBrowserTask webBrowserTask = new WebBrowserTask();
            webBrowserTask.Uri = new Uri(url);
            webBrowserTask.Show();
        }

        public static void LaunchRateTask()
        {
            MarketplaceReviewTask reviewTask = new MarketplaceReviewTask();
            reviewTask.Show();
        }

    }

    /// <summary>
    /// Plain record carried from IAboutProvider to the panel; the constructor stores each argument
    /// unchecked, so null values pass through unchanged.
    /// </summary>
    public class AboutSettingsData
    {
        public string AppName;
        public string Version;
        public string Author;
        public string TermsOfUse;
        public string PrivacyStatement;
        public string Publisher;
        public string ThirdPartyAck;
        public string Impressum;
        public string ICPNumber;

        /// <summary>
        /// Construct about tab data.
        /// </summary>
        /// <param name="appName">Name of application.</param>
        /// <param name="version">Version of application.</param>
        /// <param name="author">Author of the application.</param>
        /// <param name="publisher">Publisher of the application.</param>
        /// <param name="termsOfUse">Page with the application's terms of use.</param>
        /// <param name="privacyStatement">Page with the application's privacy policy.</param>
        /// <param name="thirdPartyAck">Page with third party acknowledgments.</param>
        /// <param name="impressum">Page with the application's impressum.</param>
        /// <param name="icpNumber">ICP registration number of the application.</param>
        public AboutSettingsData(string appName, string version, string author, string publisher, string termsOfUse, string privacyStatement, string thirdPartyAck, string impressum, string icpNumber)
        {
            this.AppName = appName;
            this.Version = version;
            this.Author = author;
            this.Publisher = publisher;
            this.TermsOfUse = termsOfUse;
            this.PrivacyStatement = privacyStatement;
            this.ThirdPartyAck = thirdPartyAck;
            this.Impressum = impressum;
            this.ICPNumber = icpNumber;
        }
    }
}
