namespace ValmeTec.Phone.Common.GenericListPanel.Providers
{
    using System.Threading.Tasks;
    using ValmeTec.Phone.Common.GenericListPanel.Models;
    using ValmeTec.Phone.Common.Utils;

    /// <summary>
    /// Gives a generic list panel its model.
    /// </summary>
    public interface IGenericListPanelProvider
    {
        Task<GenericListPanelModel> GetModel(NetworkOptions networkOptions);
    }
}
