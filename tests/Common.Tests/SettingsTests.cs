/*
 * Resolves the Settings page through the shared app container and checks its permissions and about
 * panels. It also checks the default of a permission whose kept value has been removed.
 * SettingsPage requires the page to settle Ready before any panel is read.
 */
using System;
using System.Linq;
using ValmeTec.Phone.Common.ViewModels;
using Xunit;

namespace PhoneTests
{
    /// <summary>The settings page: the app's permissions (from its manifest), kept under their keys, and about.</summary>
    public class SettingsTests
    {
        static PanelCompositePage SettingsPage()
        {
            var page = (PanelCompositePage)CommonApp.Container.ResolveNamed<IPageViewModel>("Settings");
            Assert.Equal(PageState.Ready, CommonApp.Settled(page));
            return page;
        }

        [Fact]
        public void SettingsPageShowsPermissionsAndAbout()
        {
            PanelCompositePage page = SettingsPage();

            Assert.Equal("settings", page.Title);
            // Panels are read by position, with permissions first and about second.
            var permissions = (PermissionsSettingsPanel)page.Panels[0];
            Assert.Equal(new[] { "Location service", "Notifications", "Live tiles" }, permissions.Permissions.Select(p => p.HeaderText));
            Assert.Equal("Update only on Wi-Fi", permissions.DataPermissions.Single().HeaderText);
            Assert.Equal("Send usage data to help improve the app", permissions.PrivacyPermissions.Single().HeaderText);
            var about = (AboutSettingsPanel)page.Panels[1];
            // Title, name and version are compared as one tuple, so a mismatch in any of them
            // fails together.
            Assert.Equal(("about", "News", "Version 1.0.0.0"), (about.Title, about.AppName, about.Version));
            Assert.Equal(TestPhone.Url("/legal/terms.html"), about.TermsOfUseUrl);
        }

        [Fact]
        public void APermissionsDefaultHoldsWhileNoValueIsKept()
        {
            PermissionSetting location = ((PermissionsSettingsPanel)SettingsPage().Panels[0]).Permissions[0];
            // The key is removed after the panel is built. SettingValue must then still be true
            // while no value is kept.
            System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings.Remove("LocationService");

            Assert.True(location.SettingValue);
        }
    }
}
