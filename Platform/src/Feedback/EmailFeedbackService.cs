/*
 * Collects user feedback by opening the phone's email composer with a prefilled message.
 * SubmitFeedback reads recipients from the FeedbackEmailSettings configuration dictionary, builds
 * a subject from the app id and version, and builds a body that first tries to save a screenshot
 * of the current page to the media library. The code does not attach the image; when saving
 * succeeds, the body asks the user to attach the saved picture by name, then adds the page URL.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Tasks;
using Microsoft.Xna.Framework.Media;
using Platform.Configuration;

namespace Platform.Feedback
{
    public class EmailFeedbackService : IFeedbackService
    {
        public void SubmitFeedback(UIElement currentPage, double pageWidth, double pageHeight, Uri pageSource)
        {
            var emailSettings = ConfigurationManager.Custom.GetDictionary("FeedbackEmailSettings");

            // Configured recipient lists replace the built-in defaults when present.
            var emailComposeTask = new EmailComposeTask
            {
                Subject = this.GetFeedbackEmailSubject(),
                Body = this.GetFeedbackEmailBody(currentPage, pageWidth, pageHeight, pageSource),
                To = emailSettings.GetString("EmailToList", "feedback@mail.example"),
                Cc = emailSettings.GetString("EmailCcList", "feedback-team@mail.example")
            };

            emailComposeTask.Show();
        }

        private string GetFeedbackEmailBody(UIElement currentPage, double pageWidth, double pageHeight, Uri pageSource)
        {
            string productId = ConfigurationManager.Manifest.BingAppId;
            string productVersion = AppPackageManifest.Version;

            StringBuilder feedbackEmailBody = new StringBuilder();

            // The name carries the time only to the minute, so two captures in the same minute get
            // the same name.
            string screenshotName = string.Format("FeedBack_{0:}.jpg", DateTime.Now.ToString("MM-dd-yy_HH:mm"));
            // If saving fails, the attach instructions are left out and only the page URL is sent.
            if (this.SaveScreenshotToCameraRoll(currentPage, pageWidth, pageHeight, screenshotName))
            {
                feedbackEmailBody.AppendFormat("Please attach image file {0} (last image in Saved Pictures) to this email before sending.", screenshotName);
                feedbackEmailBody.Append(Environment.NewLine);
                feedbackEmailBody.Append(Environment.NewLine);
            }

            feedbackEmailBody.AppendFormat("Page Url: {0}", pageSource);

            return feedbackEmailBody.ToString();
        }

        private string GetFeedbackEmailSubject()
        {
            string productId = ConfigurationManager.Manifest.BingAppId;
            string productVersion = AppPackageManifest.Version;

            // Blank parts are skipped, so an id of X and version 2.1 give Feedback:X:2.1, and no
            // id gives Feedback:2.1.
            StringBuilder feedbackPageTitle = new StringBuilder("Feedback");

            if (!string.IsNullOrWhiteSpace(productId))
            {
                feedbackPageTitle.AppendFormat(":{0}", productId);
            }
            if (!string.IsNullOrWhiteSpace(productVersion))
            {
                feedbackPageTitle.AppendFormat(":{0}", productVersion);
            }

            return feedbackPageTitle.ToString();
        }

        private bool SaveScreenshotToCameraRoll(UIElement currentPage, double pageWidth, double pageHeight, string screenshotName)
        {
            bool captured = false;

            try
            {
                // Take a photo of the whole page
                WriteableBitmap writeableBitmap = new WriteableBitmap((int)pageWidth, (int)pageHeight);
                // Page size is truncated to whole pixels; rendering with an identity transform
                // draws the page at its own position and scale.
                writeableBitmap.Render(currentPage, new MatrixTransform());

                // Required to refresh the content of the WriteableBitmap on the screen.
                writeableBitmap.Invalidate();

                using (MemoryStream imageStream = new MemoryStream())
                {
                    // Orientation 0 and quality 100 encode the full bitmap at the highest JPEG
                    // quality.
                    writeableBitmap.SaveJpeg(imageStream, writeableBitmap.PixelWidth, writeableBitmap.PixelHeight, 0, 100);
                    // Encoding leaves the stream at its end, so it is rewound before the media
                    // library reads it.
                    imageStream.Seek(0, SeekOrigin.Begin);

                    MediaLibrary mediaLibrary = new MediaLibrary();
                    mediaLibrary.SavePicture(screenshotName, imageStream);
                }

                // Reached only when render, encode and save all succeed; any exception leaves
                // captured false.
                captured = true;
            }
            catch (Exception)
            {
                // We don't want failure in the screenshot capturing to fail the whole feedback process.
            }

            return captured;
        }
    }
}
