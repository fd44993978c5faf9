namespace ValmeTec.Phone.Common.Providers
{
    using ValmeTec.Phone.Common.ViewModels;

    /// <summary>
    /// The panels of the settings page: permissions and about.
    /// </summary>
    public interface ISettingsPanelsProvider : ICompositePageMetadataProvider
    {
        IPanelViewModel GetPermissionsPanel();

        IPanelViewModel GetAboutPanel();
    }
}
