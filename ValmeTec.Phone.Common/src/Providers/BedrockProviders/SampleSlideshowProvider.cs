/*
 * Serves a fixed slideshow from a bundled mock JSON file and ignores contentId and networkOptions.
 * It runs the same conversion as SlideshowProvider.GetSlides, so its output has the same shape.
 */
using System.Threading.Tasks;
using ValmeTec.Client.Types.SlideshowJson;
using ValmeTec.Phone.Common.Mock;
using ValmeTec.Phone.Common.Utils;
using ValmeTec.Phone.Controls;

namespace ValmeTec.Phone.Common.Providers.BedrockProviders
{
    public sealed class SampleSlideshowProvider : ISlideshowProvider
    {
        public Task<SlideshowInfo> GetSlidesAsync(string contentId, NetworkOptions networkOptions = NetworkOptions.None)
        {
            var brSlides = FileMocker.CreateFromJsonFile<SlideshowDataView>("Mock/MockData/MockSlideshowJson.txt");
            return Task.FromResult(SlideshowProvider.GetSlides(brSlides));
        }
    }
}
