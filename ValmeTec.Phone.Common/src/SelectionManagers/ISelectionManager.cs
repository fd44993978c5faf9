/*
 * Reads and stores the user's selection as a sequence of data source id strings, so a saved list
 * can be restored later.
 */
namespace ValmeTec.Phone.Common.SelectionManagers
{
    using ValmeTec.Phone.Common.Providers;
    using ValmeTec.Phone.Common.Settings;
    using ValmeTec.Phone.Common.Utils;
    using ValmeTec.Phone.Common.ViewModels;
    using Platform.Instrumentation;
    using System.Collections.Generic;
    public interface ISelectionManager
    {
        IEnumerable<string> GetSelection();
        void SaveSelection(IEnumerable<string> datasourceIdList);
    }
}
