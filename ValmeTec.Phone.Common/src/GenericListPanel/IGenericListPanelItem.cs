/*
 * Contract for list panel items, each carrying a type string and a long hash code.
 */
using System;
using ValmeTec.Phone.Common.Providers;
using ValmeTec.Phone.Common.ViewModels;

namespace ValmeTec.Phone.Common.GenericListPanel
{      
    public interface IGenericListPanelItem
    {
        string Type { get; set; }
        long HashCode { get; set; }
    }
}
