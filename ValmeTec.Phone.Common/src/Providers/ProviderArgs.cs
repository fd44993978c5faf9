/*
 * Provider contracts that view models call to load data: item lists, single models, query
 * suggestions, page metadata, partner data and themes, articles, slideshows, video URLs and ads.
 * Most load asynchronously and take NetworkOptions defaulting to None, so callers opt in to
 * Wi-Fi-only or cache bypass. Only the permissions and about providers return their data
 * synchronously.
 */
namespace ValmeTec.Phone.Common.Providers
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using System.Windows.Controls;
    using ValmeTec.Phone.Common.Models;
    using ValmeTec.Phone.Common.Utils;
    using ValmeTec.Phone.Common.ViewModels;
    using ValmeTec.Phone.Common.Settings;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using Platform.Networking;
    using Platform.Instrumentation;
    using ValmeTec.Phone.Common.ViewModels;
    using ValmeTec.Phone.Controls;
    using Client.Types.CommonJson;

    // Item providers
    public interface IItemsProvider<TModel>
    {
        /// <summary>
        /// Loads a sequence of models; SourceListPanel hands an IItemsProvider of SourceModel to
        /// its ItemsPanel base.
        /// </summary>
        Task<IEnumerable<TModel>> GetItems(NetworkOptions networkOptions = NetworkOptions.None);
    }
    public interface IModelProvider<TModel>
    {
        Task<TModel> GetModel(NetworkOptions networkOptions = NetworkOptions.None);
    }
    public interface IQuerySuggestionsProvider<T>
    {
        /// <summary>
        /// Returns suggestions for the given query text as a list.
        /// </summary>
        Task<List<T>> GetSuggestions(string query, NetworkOptions networkOptions = NetworkOptions.None);
    }
    /// <summary>
    /// An item provider of identifier models that can also narrow results by filter text.
    /// </summary>
    public interface IQueryableItemsProvider : IItemsProvider<IIdentifierModel>
    {
        Task<IEnumerable<IIdentifierModel>> GetFilteredItems(string filterText);
    }
    // Page providers
    public interface IPageMetadataProvider
    {
        Task<PageMetadata> GetMetadataAsync();
    }
    public interface ICompositePageMetadataProvider
    {
        Task<CompositePageMetadata> GetMetadataAsync();
    }
    /// <summary>
    /// Combines composite page metadata and theme loading for a partner page, plus its market and
    /// source id strings.
    /// </summary>
    public interface IPartnerPageMetadataProvider : ICompositePageMetadataProvider, IPartnerThemeProvider
    {
        String Market { get;}
        string SourceId { get; }
    }

    public interface IPermissionsProvider
    {
        /// <summary>
        /// Lists the permissions to show; each PermissionSetting wraps one Permission.
        /// </summary>
        List<Permission> GetPermissions();
    }

    public interface IAboutProvider
    {
        AboutSettingsData GetData();
    }

    public interface IPartnerProvider
    {
        Task<SourceModel> GetPartnerItem();
        string SourceId { get; }
    }

    public interface IArticleListProvider
    {
        Task<List<string>> GetArticleList();
        Task<string> GetSource();
    }

    public interface IArticleProvider
    {
        Task<Article> GetArticle(string contentId, NetworkOptions networkOptions = NetworkOptions.None);
        /// <summary>
        /// Loads an article ahead of use and completes without a result.
        /// </summary>
        Task PrefetchArticle(string id, NetworkOptions networkOptions = NetworkOptions.None);
    }


    public interface ISlideshowProvider
    {
        Task<SlideshowInfo> GetSlidesAsync(string contentId, NetworkOptions networkOptions = NetworkOptions.None);
    }

    public interface IVideoProvider
    {
        Task<string> GetVideoUrl();
    }

    public interface IAdProvider
    {
        Task<AdInformation> GetAdDataAsync(NetworkOptions networkOptions = NetworkOptions.None);
    }

    public interface IPartnerThemeProvider
    {
        Task<PartnerTheme> GetPartnerThemeAsync();
    }

      
}
