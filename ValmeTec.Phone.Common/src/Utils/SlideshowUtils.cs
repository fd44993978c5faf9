/*
 * Builds sized image URLs and captions for slideshows and logs when a slideshow opens.
 * TransformSlide calls GetTargetImageSizeParams twice, once for the thumbnail limit and once for
 * the regular limit. It then splices each resulting size suffix into the image URL and stores the
 * regular dimensions on the slide.
 */
namespace ValmeTec.Phone.Common.Utils
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using ValmeTec.Phone.Common.Resources;
    using ValmeTec.Phone.Controls;
    using Platform;
    using Platform.Instrumentation;

    /// <summary>
    /// Class containing utility methods for slideshow.
    /// </summary>
    public class SlideshowUtils
    {
        /// <summary>
        /// Gets the smaller sizes params.
        /// </summary>
        /// <param name="imageUrl">The image URL.</param>
        /// <param name="height">The height.</param>
        /// <param name="width">The width.</param>
        /// <param name="slide">The slide.</param>
        public static void TransformSlide(string imageUrl, int height, int width, Slide slide)
        {
            // Suffixes go before the last dot; with no dot they are appended at the end.
            int currentImageExtensionIndex = imageUrl.LastIndexOf('.');
            if (currentImageExtensionIndex < 0)
            {
                currentImageExtensionIndex = imageUrl.Length;
            }

            double targetWidth = width, targetHeight = height;
            string paramsSmaller = SlideshowUtils.GetTargetImageSizeParams(width, height, ref targetWidth, ref targetHeight, MaxSupportedSlideShowSize.Thumbnail);
            double targetWidthBigger = width, targetHeightBigger = height;
            string paramsBigger = SlideshowUtils.GetTargetImageSizeParams(width, height, ref targetWidthBigger, ref targetHeightBigger, MaxSupportedSlideShowSize.Regular);
            // The slide's dimensions come from the regular computation. When no scaling applies,
            // they stay at the original width and height.
            slide.ImageWidth = targetWidthBigger;
            slide.ImageHeight = targetHeightBigger;
            // With no underscore, the suffix is inserted, so "a/pic.jpg" becomes
            // "a/pic_w500_h400_m7.jpg". Otherwise everything from the first underscore up to the
            // extension is replaced, so "a/pic_w1000_h800.jpg" also becomes
            // "a/pic_w500_h400_m7.jpg".
            int currentQualifierBreakIndex = imageUrl.IndexOf('_');
            if (currentQualifierBreakIndex < 0)
            {
                slide.ImageThumbnailSource = imageUrl.Insert(currentImageExtensionIndex, paramsSmaller);
                slide.ImageSource = imageUrl.Insert(currentImageExtensionIndex, paramsBigger);
            }
            else
            {
                string originalExtension = imageUrl.Substring(currentImageExtensionIndex);
                slide.ImageThumbnailSource = imageUrl.Substring(0, currentQualifierBreakIndex) + paramsSmaller + originalExtension;
                slide.ImageSource = imageUrl.Substring(0, currentQualifierBreakIndex) + paramsBigger + originalExtension;
            }
        }

        public static string GetTargetImageSizeParams(int width, int height, ref double targetWidth, ref double targetHeight, MaxSupportedSlideShowSize targetSize)
        {
            // height doesn't matter as it's mostly an over all scale down...
            if (targetSize == MaxSupportedSlideShowSize.Max)
            {
                return string.Empty; // fetch original (max) image
            }

            // The limit is the enum's numeric value, and taking the smaller ratio keeps the aspect
            // ratio. For a 1000x800 image and a limit of 500, scale = min(0.5, 0.625) = 0.5, so
            // the targets become 500 and 400 and the suffix is _w500_h400_m7. A scale of 1 or more
            // means the image already fits, so no suffix is returned and the ref targets are left
            // unchanged.
            double scale = Math.Min((double)targetSize / width, (double)targetSize / height);
            if (scale > 0 && scale < 1)
            {
                // The incoming ref values are scaled and floored, not width and height, so callers
                // must seed them with the source size as TransformSlide does.
                targetWidth = Math.Floor(targetWidth * scale);
                targetHeight = Math.Floor(targetHeight * scale);
                return string.Format(CultureInfo.InvariantCulture, "_w{0}_h{1}_m7", targetWidth, targetHeight);
            }

            return string.Empty;
        }

        public static void InstrumentationSlideshowOpened(SlideshowInfo slideCollection)
        {
            Dictionary<string, string> model = new Dictionary<string, string>
            {
                { "Title", slideCollection.Title },
                { "Partner", slideCollection.Partner },
                { "Publisher", slideCollection.Publisher },
                { "TotalSlides", slideCollection.TotalSlides.ToString() }
            };
            // TotalSlides is formatted with the current culture; a null slideCollection throws
            // before anything is logged.
            ApplicationService.InstrumentationService.LogUserActionWithAttributes(model, "Navigation", "Slideshow");
        }

        /// <summary>
        /// Formats and adds the appropriate prefix to the image source
        /// </summary>
        /// <param name="candidateSourceString">Original source string</param>
        /// <returns>Formatted source string</returns>
        public static string GetFormattedSlideshowSource(string candidateSourceString)
        {
            if (string.IsNullOrEmpty(candidateSourceString))
            {
                // A null or empty source gives null, not a formatted caption.
                return null;
            }

            string result = string.Format(CultureInfo.InvariantCulture, CommonResources.SlideshowCaptionSource, candidateSourceString);

            // Do not add prefix "Source:" if the source of the slideshow content contain "©"
            return candidateSourceString.Contains("©") ? candidateSourceString : result;
        }
    } // End of the class
} // End of the namespace
