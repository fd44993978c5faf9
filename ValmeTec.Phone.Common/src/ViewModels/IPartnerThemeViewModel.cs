/*
 * Read-only view of a partner theme: a string-to-string theme map and a banner string.
 */
namespace ValmeTec.Phone.Common.ViewModels
{
    using ValmeTec.Phone.Common.Providers;
    using ValmeTec.Phone.Common.Utils;
    using System.Collections.Generic;

    public interface IPartnerThemeViewModel
    {
        Dictionary<string, string> Theme { get; }
        string Banner { get; }
    }

}
