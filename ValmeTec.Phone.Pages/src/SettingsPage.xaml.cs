/*
 * Shows the settings page through the named "Settings" view model and reports fixed
 * instrumentation values. No query values are read.
 */
using System.Globalization;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using ValmeTec.Phone.Common;
using ValmeTec.Phone.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using ValmeTec.Phone.Common.ViewModels;
using ValmeTec.Phone.Common.Utils;
using ValmeTec.Phone.Common.Settings;

namespace ValmeTec.Phone.Pages.Views
{
    public partial class SettingsPage : CommonBasePage
    {
        public SettingsPage()
        {
            InitializeComponent();
        }

        protected override void InitializeDataContext()
        {
            // base.InitializeDataContext is not called here; the only setup is the named view
            // model.
            this.DataContext = ApplicationService.Container.ResolveNamed<IPageViewModel>("Settings");
        }

        public override string GetImpressionContext()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}", "/Settings");
        }

        public override string GetImpressionType()
        {
            return "Settings";
        }
        public override string GetContentViewContentId()
        {
            // Returns an empty content id rather than the "NONE" used by the other pages.
            return string.Empty;
        }

        public override string GetContentViewType()
        {
            return "settings";
        }
    }
}
