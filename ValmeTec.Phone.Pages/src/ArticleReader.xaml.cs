namespace ValmeTec.Phone.Pages.Views
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using ValmeTec.Phone.Common;
    using ValmeTec.Phone.Common.Models;
    using ValmeTec.Phone.Common.Settings;
    using ValmeTec.Phone.Common.Utils;
    using ValmeTec.Phone.Common.ViewModels;
    using ValmeTec.Phone.Controls;
    using Microsoft.Phone.Controls;
    using Platform.Configuration;
    using Platform.Instrumentation;
    using Platform.Logging;

    /// <summary>
    /// Article reader page
    /// </summary>
    [SuppressMessage("Microsoft.StyleCop.CSharp.LayoutRules", "SA1500:CurlyBracketsMustNotBeOmitted", Justification = "Building hypothetical phone messed up spacing")]
    [SuppressMessage("Microsoft.StyleCop.CSharp.LayoutRules", "SA1505:CurlyBracketsMustNotBeOmitted", Justification = "Building hypothetical phone messed up spacing")]
    public partial class ArticleReader : CommonBasePage
    {
        #region Types

        /// <summary>
        /// Possible font sizes
        /// </summary>
        private enum FontSizeMode
        {
            /// <summary>
            /// Extra small fonts
            /// </summary>
            XSmall = 80,

            /// <summary>
            /// Small fonts
            /// </summary>
            Small = 90,

            /// <summary>
            /// Medium fonts
            /// </summary>
            Medium = 100,

            /// <summary>
            /// Large fonts
            /// </summary>
            Large = 115,

            /// <summary>
            /// Extra large fonts
            /// </summary>
            XLarge = 130
        }

        /// <summary>
        /// Possible font styles. Note. The order represents toogle order from one to another
        /// </summary>
        private enum FontStyleMode
        {
            /// <summary>
            /// Sans serif fonts
            /// </summary>
            Segoe = 0,

            /// <summary>
            /// Serif fonts
            /// </summary>
            Cambria = 1
        }
        #endregion Types

        #region Fields

        /// <summary>
        /// FontRatio dependency property.
        /// </summary>
        public static DependencyProperty FontRatioProperty =
            DependencyProperty.Register("FontRatio", typeof(double), typeof(ArticleReader), new PropertyMetadata(1.0));

        /// <summary>
        /// Entity manager object
        /// </summary>
        private ISettingsManager settingsManager;

        /// <summary>
        /// Logging service.
        /// </summary>
        private static ILoggingService logger = ApplicationService.Container.Resolve<ILoggingService, Type>(typeof(ArticleReader));

        /// <summary>
        /// Content Id of article.
        /// </summary>
        private string contentId = string.Empty;

        /// <summary>
        /// Category Id of the fromPage.
        /// </summary>
        private string categoryId = string.Empty;

        /// <summary>
        /// source Id of the fromPage.
        /// </summary>
        private string sourceId = string.Empty;

        /// <summary>
        /// Current size of font.
        /// </summary>
        private FontSizeMode currentSize = FontSizeMode.Medium;

        /// <summary>
        /// Current style of font.
        /// </summary>
        private FontStyleMode currentStyle;

        /// <summary>
        /// Supported orientation of the page at runtime. Used in instrumentation.
        /// </summary>
        private SupportedPageOrientation currentSupportedOrientation = SupportedPageOrientation.PortraitOrLandscape;

        /// <summary>
        /// Starts false, so the first SelectionChanged goes through the RemovedItems check instead
        /// of being swallowed by the else branch.
        /// </summary>
        private bool isFirstSelection;

        #endregion Fields

        #region Properties

        /// <summary>
        /// Gets small font button app bar command
        /// </summary>
        public DelegateExecuteCommand SmallerFontAppBarCommand
        {
            get
            {
                // A new command is returned on each read, so the CanExecuteValue set through the
                // button's Command only holds for the instance the button bound to.
                return new DelegateExecuteCommand(this.SmallerFont_Click);
            }
        }

        /// <summary>
        /// Gets larger font button app bar command
        /// </summary>
        public DelegateExecuteCommand LargerFontAppBarCommand
        {
            get
            {
                return new DelegateExecuteCommand(this.LargerFont_Click);
            }
        }

        /// <summary>
        /// Gets style font button app bar command
        /// </summary>
        public DelegateExecuteCommand StyleFontAppBarCommand { get; private set; }

        /// <summary>
        /// Gets or sets the font ratio. It is a property wrapping <see cref="ArticleReader.FontRatioProperty" />.
        /// </summary>
        public double FontRatio
        {
            get { return (double)this.GetValue(FontRatioProperty); }
            set { this.SetValue(FontRatioProperty, value); }
        }
        #endregion Properties

        /// <summary>
        /// Initializes a new instance of the ArticleReader class.
        /// </summary>
        public ArticleReader()
        {
            // Article Reader Text Style Button
            this.StyleFontAppBarCommand = new DelegateExecuteCommand(this.StyleFont_Click);

            this.InitializeComponent();
            // Must come before InitializeSettings, because UpdateFontSize there sets
            // CanExecuteValue on the commands that this binding supplies to the size buttons.
            this.InitializeAppBarButtons();
            this.InitializeSettings();
        }

        #region CommonBasePage Overrides

        /// <summary>
        /// Pull sections informaton into the model from settings
        /// </summary>
        private void InitializeSettings()
        {
            // we save user's choice into the config, if the user hasn't updated it on a given device, get value from appx_contentviewer.xml
            this.settingsManager = ApplicationService.Container.Resolve<ISettingsManager>();
            string fontSizeMode = this.settingsManager.GetEntityValue("FontSizeMode");
            if (!string.IsNullOrWhiteSpace(fontSizeMode))
            {
                // Enum.Parse throws on a stored value that is neither a member name nor a number,
                // and that would stop the constructor.
                this.currentSize = (FontSizeMode)Enum.Parse(typeof(FontSizeMode), fontSizeMode);
            }

            string fontStyleMode = this.settingsManager.GetEntityValue("FontStyleMode");
            if (!string.IsNullOrWhiteSpace(fontStyleMode))
            {
                this.currentStyle = (FontStyleMode)Enum.Parse(typeof(FontStyleMode), fontStyleMode);
            }

            string supportedOrientationMode = this.settingsManager.GetEntityValue("SupportedPageOrientation");
            if (!string.IsNullOrWhiteSpace(supportedOrientationMode))
            {
                this.currentSupportedOrientation = (SupportedPageOrientation)Enum.Parse(typeof(SupportedPageOrientation), supportedOrientationMode);
            }

            // These two run after the saved values are read, so the restored choice sets the font
            // and button states before the page shows; each also writes the value back to
            // settings.
            this.UpdateFontFamily();
            this.UpdateFontSize();
        }

        /// <summary>
        /// Sets the command states of the buttons in the page.
        /// </summary>
        private void InitializeAppBarButtons()
        {
            // Set the state for the text style button
            this.StyleFontAppBarCommand.CanExecuteValue = ConfigurationManager.Custom.GetDictionary("ArticleReaderConfig").GetBool("TextStyleButtonEnabled", true);

            this.appBar.DataContext = this;
        }

        /// <summary>
        /// Setup the App bar to impress
        /// </summary>
        /// <param name="sender">Object sending event</param>
        /// <param name="e">Parameters for executing method</param>
        private void AppBar_OnLoaded(object sender, RoutedEventArgs e)
        {
            // Instrument App bar for faster engagement
            base.AppBar_OnLoaded(sender, e);
        }

        /// <summary>
        /// Setup the DataContext and populate the click events for the buttons, based
        /// on whether the page is contextualized or not.
        /// </summary>
        protected override void InitializeDataContext()
        {
            base.InitializeDataContext();
            string mkt = null;
            // TryGetValue writes null to the field when the key is missing, replacing its
            // string.Empty start value.
            this.NavigationContext.QueryString.TryGetValue("contentId", out this.contentId);
            this.NavigationContext.QueryString.TryGetValue("categoryId", out this.categoryId);
            this.NavigationContext.QueryString.TryGetValue("mkt", out mkt);
            this.NavigationContext.QueryString.TryGetValue("sourceId", out this.sourceId);

            bool hasContentId = !string.IsNullOrWhiteSpace(this.contentId);
            bool hasCategoryId = !string.IsNullOrWhiteSpace(this.categoryId);
            bool hassourceId = !string.IsNullOrWhiteSpace(this.sourceId);

            if (hasContentId)
            {
                // Category and source together are checked first; source alone also picks the
                // themed model, and category alone or nothing picks the plain article model.
                if (hasCategoryId && hassourceId)
                {
                    this.DataContext = ApplicationService.Container.ResolveNamed<IPageViewModel, string, string, string, string>("ThemedArticle", this.contentId, this.categoryId, this.sourceId, mkt);
                }
                else if (hassourceId)
                {
                    this.DataContext = ApplicationService.Container.ResolveNamed<IPageViewModel, string, string, string>("ThemedArticle", this.contentId, this.sourceId, mkt);
                }
                else if (hasCategoryId)
                {
                    this.DataContext = ApplicationService.Container.ResolveNamed<IPageViewModel, string, string, string>("Article", this.contentId, this.categoryId, mkt);
                }
                else
                {
                    this.DataContext = ApplicationService.Container.ResolveNamed<IPageViewModel, string, string>("Article", this.contentId, mkt);
                }
            }
            else
            {
                ArticleReader.logger.LogError("Article ContentId should not be empty!");
            }
        }
        #endregion CommonBasePage Overrides
        #region AppBar Buttons methods

        /// <summary>
        /// Sets the font size to be smaller.
        /// </summary>
        public void SmallerFont_Click()
        {
            // Sets the new size of the font for the article
            switch (this.currentSize)
            {
                // Leaving the largest size enables the larger button again; the smaller button is
                // not re-enabled in this branch.
                case FontSizeMode.XLarge:
                    ((DelegateExecuteCommand)this.largerFontButton.Command).CanExecuteValue = true;
                    this.currentSize = FontSizeMode.Large;
                    break;
                case FontSizeMode.Large:
                    this.currentSize = FontSizeMode.Medium;
                    break;
                case FontSizeMode.Medium:
                    this.currentSize = FontSizeMode.Small;
                    break;
                case FontSizeMode.Small:
                // Any value not matched above, XSmall included, ends at XSmall with the smaller
                // button disabled.
                default:
                    ((DelegateExecuteCommand)this.smallerFontButton.Command).CanExecuteValue = false;
                    this.currentSize = FontSizeMode.XSmall;
                    break;
            }

            this.UpdateFontSize();
            this.SaveUserPreferences("ChangedFontSizeSmaller");
        }

        /// <summary>
        /// Sets the font size to be larger.
        /// </summary>
        public void LargerFont_Click()
        {
            // Sets the new size of the font for the article
            switch (this.currentSize)
            {
                case FontSizeMode.XSmall:
                    ((DelegateExecuteCommand)this.smallerFontButton.Command).CanExecuteValue = true;
                    this.currentSize = FontSizeMode.Small;
                    break;
                case FontSizeMode.Small:
                    this.currentSize = FontSizeMode.Medium;
                    break;
                case FontSizeMode.Medium:
                    this.currentSize = FontSizeMode.Large;
                    break;
                case FontSizeMode.Large:
                // Any value not matched above, XLarge included, ends at XLarge with the larger
                // button disabled.
                default:
                    ((DelegateExecuteCommand)this.largerFontButton.Command).CanExecuteValue = false;
                    this.currentSize = FontSizeMode.XLarge;
                    break;
            }

            this.UpdateFontSize();
            this.SaveUserPreferences("ChangedFontSizeLarger");
        }

        /// <summary>
        /// Toggles the font style of the page.
        /// </summary>
        public void StyleFont_Click()
        {
            if (this.currentStyle == FontStyleMode.Segoe)
            {
                this.currentStyle = FontStyleMode.Cambria;
            }
            else
            {
                this.currentStyle = FontStyleMode.Segoe;
            }

            this.UpdateFontFamily();
            this.SaveUserPreferences("ChangedFontFamily");
        }

        /// <summary>
        /// Called after a new pivot has been added to the current app's pivot stack.
        /// </summary>
        /// <param name="sender">Object raising the event</param>
        /// <param name="e">Additional information about the object's event</param>
        private void ArticlesPivot_LoadedPivotItem(object sender, PivotItemEventArgs e)
        {
            // e.Item is cast straight to ContentControl, so any other item type throws here; only
            // the content is checked with as.
            ArticlePanel newPanel = ((ContentControl)e.Item).Content as ArticlePanel;
            if (newPanel != null)
            {
                this.contentId = newPanel.ContentId;
                // A handler is added each time an item loads, so an item loaded more than once
                // raises LoadedArticle to this page more than once.
                newPanel.LoadedArticle += this.ArticlePanel_LoadedArticle;
            }
        }

        /// <summary>
        /// During impressions, called after the article has been fully loaded. This should
        /// log an impression via logimpression method. It updates the title and source in the
        /// page impression.
        /// </summary>
        /// <param name="sender">Articlepanel causing this event</param>
        /// <param name="e">Additional information about the object's event</param>
        private void ArticlePanel_LoadedArticle(object sender, EventArgs e)
        {
            var panel = sender as ArticlePanel;

            if (panel == null)
            {
                // Even without a panel, a content view is still logged, with no headline and no
                // source.
                this.InstrumentationContentView(string.Empty, string.Empty);
                return;
            }

            // Logs to instrumentation service that a content view occured,
            // populating some fields in the PageV2Instrumentation ContentView Event.
            string newsPageHeadline = panel.Article.Metadata.HeadlineSlug;
            string newsPageSource = panel.Article.Metadata.SourceName;
            this.InstrumentationContentView(newsPageHeadline, newsPageSource);
        }

        /// <summary>
        /// Saves user fonts preferences.
        /// </summary>
        /// <param name="operation">Activity that occurs on the page.</param>
        /// <param name="element">Select an element on the page.
        /// We use a fixed value as string because we're only referring to the text/article itself.</param>
        private void SaveUserPreferences(string operation, string element = "Text Style Button")
        {
            var readerPage = this.DataContext as ArticleReaderPage;
            // Preferences are only logged when the DataContext is an ArticleReaderPage; the font
            // change itself is already applied either way.
            if (readerPage != null)
            {
                Dictionary<string, string> preferences = new Dictionary<string, string>
                {
                    { "ArticleReader/TextStyle"    , (this.currentStyle == FontStyleMode.Segoe) ? "primary" : "secondary"},
                    { "ArticleReader/TextSize"     , this.currentSize.ToString()},
                    { "ArticleReader/Rotation"     , this.currentSupportedOrientation.ToString()}
                };

                // Log to instrumentation engine the activities for preferences
                ApplicationService.InstrumentationService.LogUserAction("AppBar", element, operation);
                ApplicationService.InstrumentationService.LogPreferences(preferences);
            }
        }
        #endregion AppBar Buttons methods

        #region Overriden Landing methods

        /// <summary>
        /// Gets the impression context for the news content page.
        /// </summary>
        /// <returns>Name of the page (e.g. 'TopNewsCluster')</returns>
        public override string GetImpressionContext()
        {
            // Only a null sourceId counts as non-themed; an empty or whitespace value still
            // reports the themed context.
            if (this.sourceId == null)
            {
                return string.Format(CultureInfo.InvariantCulture, "/Article Reader", new object[] { });
            }

            return string.Format(CultureInfo.InvariantCulture, "/Article Reader Themed", new object[] { });
        }

        /// <summary>
        /// Gets the impression type of the news content readerPage.
        /// </summary>
        /// <returns>Impression type (e.g. 'ArticleReader')</returns>
        public override string GetImpressionType()
        {
            return "ArticleReader";
        }

        /// <summary>
        /// Gets the content id for instrumentation.
        /// </summary>
        /// <returns>Content id of the content being shared.</returns>
        public override string GetContentViewContentId()
        {
            // "NONE" stands in when no content id is known.
            return string.IsNullOrWhiteSpace(this.contentId) ? "NONE" : this.contentId;
        }

        /// <summary>
        /// Gets the content view type of the content being shared.
        /// </summary>
        /// <returns>The type of the content.</returns>
        public override string GetContentViewType()
        {
            return "article";
        }
        #endregion Overriden Landing methods

        #region private methods

        /// <summary>
        /// Update font size
        /// </summary>
        private void UpdateFontSize()
        {
            // Only disables a button at the end of the range; re-enabling happens in the click
            // handlers when the size leaves an end.
            if (this.currentSize == FontSizeMode.XLarge)
            {
                ((DelegateExecuteCommand)this.largerFontButton.Command).CanExecuteValue = false;
            }
            else if (this.currentSize == FontSizeMode.XSmall)
            {
                ((DelegateExecuteCommand)this.smallerFontButton.Command).CanExecuteValue = false;
            }
            
            //// Update value in XAML Binding
            int fontSizeEnumValue = (int)this.currentSize;
            // The enum values are percentages of the base size, so Large (115) gives a ratio of
            // 1.15 and XSmall (80) gives 0.8.
            this.FontRatio = fontSizeEnumValue / 100.0;
            // Stores the numeric value, for example "115"; Enum.Parse in InitializeSettings
            // accepts either that or the name, so both round-trip.
            this.settingsManager.SetEntityValue("FontSizeMode", fontSizeEnumValue.ToString());
        }

        /// <summary>
        /// Update font family for pivot control
        /// </summary>      
        private void UpdateFontFamily()
        {
            // Update AppBar icon
            if (this.currentStyle == FontStyleMode.Cambria)
            {
                // Current is Primary - Change text style button icon to Primary icon
                this.styleFontButton.IconUri = new Uri("/Assets/AppBar/appbar.fontserif.png", UriKind.Relative);
            }
            else
            {
                // Current is Secondary - Change text style button icon to Secondary icon
                this.styleFontButton.IconUri = new Uri("/Assets/AppBar/appbar.fontsansserif.png", UriKind.Relative);
            }

            // Update View
            this.FontFamily = (FontFamily)Resources[this.currentStyle.ToString()];
            this.settingsManager.SetEntityValue("FontStyleMode", this.currentStyle.ToString());
        }
        #endregion private methods

        /// <summary>
        /// Handles the Click event of the Pivot control to log swipes
        /// </summary>
        /// <param name="sender">Object raising the event</param>
        /// <param name="e">Event arguments</param>
        private void ArticlesPivot_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Ignore the list control selection changed event.
            if (!this.isFirstSelection)
            {
                // A null RemovedItems is treated like a list holding one null, so it counts as the
                // first selection.
                IList removedItems = e.RemovedItems ?? new List<object> { null };
                // An empty RemovedItems list would make this index throw.
                this.isFirstSelection = removedItems[0] == null;
            }
            else
            {
                // Clears the flag and skips logging, so the selection change right after the first
                // one is not logged either.
                this.isFirstSelection = false;
                return;
            }

            if (this.isFirstSelection)
            {
                return;
            }

            // Log the exit transition (using placement=pivot:right/left)
            ApplicationService.InstrumentationService.LogImpressionExit();

            // Generate a new PageImpression Guid value to indicate a new page view context
            // for the gesture with the latest article
            this.pageImpression.UpdateGuid();

            // Log Impression containing the new context and entry value of Swipe
            ApplicationService.InstrumentationService.LogImpression(this.pageImpression, "Swipe");
        }

        /// <summary>
        /// Log to the instrumentation engine that a content view has occured.
        /// </summary>
        /// <param name="headline">Headline</param>
        /// <param name="publisher">Name of the publisher</param>
        private void InstrumentationContentView(string headline, string publisher)
        {
            // Create an instrumentation dictionary including the headline and publisher details
            var attributes = new Dictionary<string, string>()
            {
                {AttributesForContentView.ContentType.ToString(), this.GetContentViewType()}
            };

            if (!string.IsNullOrWhiteSpace(headline))
            {
                attributes.Add(AttributesForContentView.Slug.ToString(), headline);
            }

            if (!string.IsNullOrWhiteSpace(publisher))
            {
                attributes.Add(AttributesForContentView.SourceName.ToString(), publisher);
            }

            ApplicationService.InstrumentationService.LogContentView(this.GetContentViewContentId(), attributes);
        }
    }
}
