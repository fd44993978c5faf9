/*
 * Serves one fixed article, read from a bundled JSON file, through the article provider interface,
 * so every content id returns the same content.
 */
using ValmeTec.Client.Types.ArticleJson;
using ValmeTec.Phone.Common.Mock;
using ValmeTec.Phone.Common.Providers;
using ValmeTec.Phone.Common.Providers.BedrockProviders;
using ValmeTec.Phone.Common.Utils;
using ValmeTec.Phone.Common.ViewModels;
using System.Threading.Tasks;

namespace ValmeTec.Phone.Common.Mock
{
    public sealed class SampleArticleProvider : IArticleProvider
    {
        public SampleArticleProvider()
        {   
        }

        public Task<ValmeTec.Phone.Controls.Article> GetArticle(string contentId, NetworkOptions networkOptions = NetworkOptions.None)
        {
            var fileName = "Mock/MockData/MockArticleJson.txt";
            // The file is read and deserialized again on each call, with serializer settings built
            // from the property-based type converter.
            ArticleDisplayJson mockData = FileMocker.CreateFromJsonFile<ArticleDisplayJson>(fileName, Platform.Utilities.JsonNet.CreateSettingsFromConverter(new Phone.Common.Utils.BedrockDataPropertyBasedTypeConverter()));
            // Only the requested contentId is passed through to the conversion, so it is the one
            // caller value that reaches the article.
            var articleModel = ArticleProvider.ConvertDataToArticle(mockData, string.Empty, false, contentId, null);
            return Task.FromResult(articleModel);
        }

        /// <summary>
        /// Does nothing and completes at once.
        /// </summary>
        public async Task PrefetchArticle(string id, NetworkOptions networkOptions = NetworkOptions.None)
        {
        }
    }
}
