/*
 * Drives a partner page made of entity list panels. It selects the panel whose Id matches a
 * section id, loads a theme asynchronously with an empty fallback, and runs four app bar commands
 * for favouriting and pinning the partner source. Favourite state lives in ISettingsManager, keyed
 * by the provider's SourceId, and pin state in a tile manager resolved by name. Each Add/Delete
 * and Pin/UnPin pair is kept opposite. Page state changes, resume and reconnect re-sync the
 * commands. Adding a favourite stores JSON of the matching SourceModel, fetched during app bar
 * setup.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using ValmeTec.Phone.Common.Models;
using ValmeTec.Phone.Common.Providers;
using ValmeTec.Phone.Common.Resources;
using ValmeTec.Phone.Common.Utils;
using ValmeTec.Phone.Common.Settings;
using ValmeTec.Phone.Controls;
using Newtonsoft.Json;

namespace ValmeTec.Phone.Common.ViewModels
{
    public sealed class PartnerPanoPage : PanelCompositePage
    {
        // Theme
        private PartnerTheme partnerTheme;
        public PartnerTheme PartnerTheme
        {
            get { return this.partnerTheme; }
            set { SetProperty(ref this.partnerTheme, value, "PartnerTheme"); }
        }

        private ISettingsManager settings;
        private ITileManager tileManager;
        private string selectedId;
        private IPartnerPageMetadataProvider partnerPageMetadataProvider;
        private string entityMetadata;

        public DelegateExecuteCommand AddCommand { get; private set; }
        public DelegateExecuteCommand DeleteCommand { get; private set; }
        public DelegateExecuteCommand PinCommand { get; private set; }
        public DelegateExecuteCommand UnPinCommand { get; private set; }

        /// <summary>
        /// Because this is async void, callers cannot await it. Any failure is logged and replaced
        /// by a theme with an empty dictionary and empty string, so bindings still receive a
        /// non-null theme through PropertyChanged.
        /// </summary>
        private async void InitializeThemeAsync()
        {
            try
            {
                this.PartnerTheme = await this.partnerPageMetadataProvider.GetPartnerThemeAsync();
            }
            catch (Exception e)
            {
                this.pageLogger.LogInfo(e.ToString());
                this.PartnerTheme = new PartnerTheme(new System.Collections.Generic.Dictionary<string, string>(), string.Empty);
            }
        }

        /// <summary>
        /// Passing a null section id makes UpdateSelectedPanelIndex and the id-dependent part of
        /// PageReload skip their work.
        /// </summary>
        public PartnerPanoPage(IPartnerPageMetadataProvider provider)
            : this(provider, null)
        {         
        }

        public PartnerPanoPage(IPartnerPageMetadataProvider provider, string sectionId) : base(provider)
        {
            this.partnerPageMetadataProvider = provider;
            this.selectedId = sectionId;
            // As in MultiNewsPage: the panels may already be present from the base constructor.
            UpdateSelectedPanelIndex();

            // Returns at its first await, so construction continues and the theme arrives later.
            this.InitializeThemeAsync();

            // Must come before initializeAppbar, which reads settings synchronously when a tile
            // manager is resolved.
            this.settings = ApplicationService.Container.Resolve<ISettingsManager>();
            this.initializeAppbar();
            // Subscribed last because the handler dereferences the commands that initializeAppbar
            // creates.
            this.PropertyChanged += this.PartnerPanoPage_PropertyChanged;
        }

        public override void PageReload()
        {
            base.PageReload();

            // Only pages opened with a section id fetch the theme and rebuild the app bar again;
            // otherwise the first theme stays.
            if (this.selectedId != null)
            {
                this.InitializeThemeAsync();
                this.initializeAppbar();
            }
        }

        /// <summary>
        /// Any state other than Ready disables all four commands; returning to Ready restores them
        /// from the stored favourite and pin state.
        /// </summary>
        private void PartnerPanoPage_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The else branch is reached only for a State change to Ready, and only with a tile
            // manager. Without one, the commands stay disabled after Ready. Example: going to
            // Loading disables all four; returning to Ready with the source added and the page
            // unpinned gives Add off, Delete on, Pin on, UnPin off.
            if ((sender is PartnerPanoPage) && (e.PropertyName == "State") && this.State != PageState.Ready)
            {
                this.AddCommand.CanExecuteValue = false;
                this.DeleteCommand.CanExecuteValue = false;
                this.PinCommand.CanExecuteValue = false;
                this.UnPinCommand.CanExecuteValue = false;
            }
            else if ((sender is PartnerPanoPage) && (e.PropertyName == "State") && this.tileManager != null)
            {
                this.ToggleFavoriteButtons(!this.settings.IsEntityAdded(this.partnerPageMetadataProvider.SourceId, EntityTypes.source));
                this.TogglePinnedButtons(!this.tileManager.IsPagePinned());
            }
        }

        /// <summary>
        /// Runs synchronously up to the GetItems await, so the commands and their flags exist
        /// before the constructor continues; entityMetadata is filled in only after the fetch
        /// completes.
        /// </summary>
        private async void initializeAppbar()
        {
            // TryResolveNamed yields null when no "PartnerPano" registration exists, and the else
            // branch then disables every command. The relative URI fills PartnerPanoPageUrl with
            // SourceId and Market, and the current Title is passed each time this runs.
            this.tileManager = ApplicationService.Container.TryResolveNamed<ITileManager, string, Uri>(
                                                    "PartnerPano",
                                                    this.Title,
                                                    new Uri(string.Format(UrlUtils.PartnerPanoPageUrl, this.partnerPageMetadataProvider.SourceId, this.partnerPageMetadataProvider.Market), UriKind.Relative));

            // Initialize Add/Delete button functionality.
            this.AddCommand = this.AddCommand ?? new DelegateExecuteCommand(this.Add_Click);
            // The null-coalescing assignments keep the existing command objects on reload, so
            // bound controls keep the same instances.
            this.DeleteCommand = this.DeleteCommand ?? new DelegateExecuteCommand(this.Delete_Click);
            this.PinCommand = this.PinCommand ?? new DelegateExecuteCommand(AddAndPinTile);
            this.UnPinCommand = this.UnPinCommand ?? new DelegateExecuteCommand(UnPinTile);
            if (this.tileManager != null)
            {
                this.ToggleFavoriteButtons(!this.settings.IsEntityAdded(this.partnerPageMetadataProvider.SourceId, EntityTypes.source));
                this.TogglePinnedButtons(!this.tileManager.IsPagePinned());

                try
                {
                    // Get the relevant SourceModel
                    var sourceProvider = ApplicationService.Container.Resolve<IItemsProvider<SourceModel>, string>(this.partnerPageMetadataProvider.Market);
                    var sources = await sourceProvider.GetItems(NetworkOptions.None);
                    // A null list is treated as empty. FirstOrDefault returns null when no Id
                    // matches, and Json.NET then serializes it as the string "null".
                    var matchingSource = (sources != null ? sources.ToList() : new List<SourceModel>())
                                            .Where(s => s.Id == this.partnerPageMetadataProvider.SourceId)
                                            .FirstOrDefault();
                    this.entityMetadata = JsonConvert.SerializeObject(matchingSource);
                }
                catch (Exception e)
                {
                    // Fetch or serialization failures are only logged; entityMetadata keeps its
                    // previous value, which is null on the first run.
                    this.pageLogger.LogInfo(e.ToString());
                }
            }
            else
            {
                this.AddCommand.CanExecuteValue = false;
                this.DeleteCommand.CanExecuteValue = false;
                this.PinCommand.CanExecuteValue = false;
                this.UnPinCommand.CanExecuteValue = false;
            }
        }

        protected override void UpdateSelectedPanelIndex()
        {
            var panels = this.Panels;
            if (this.selectedId != null && panels != null)
            {
                for (int i = 0; i < this.Panels.Count; i++)
                {
                    // Ids are compared ignoring case, and only the first matching panel is
                    // selected.
                    if (this.selectedId.Equals((this.Panels[i] as EntityListPanel).Id, StringComparison.OrdinalIgnoreCase))
                    {
                        this.SelectedPanelIndex = i;
                        break;
                    }
                }
            }
        }
        
        public override void OnResume()
        {
            // The state is captured before base.OnResume can change it, because RefreshIfError
            // decides from the state before the transition.
            var prevState = this.State;
            base.OnResume();

            if (this.tileManager != null)
            {
                // The pin state is re-read from the tile manager instead of trusting the stored
                // command flags.
                this.TogglePinnedButtons(!this.tileManager.IsPagePinned());
            }

            this.RefreshIfError(prevState);
        }

        public override void OnConnected()
        {
            var prevState = this.State;
            base.OnConnected();
            this.RefreshIfError(prevState);
        }

        /// <summary>
        /// When the page was not Ready before the transition, only the theme is reloaded.
        /// </summary>
        private void RefreshIfError(PageState prevState)
        {
            if (prevState != PageState.Ready)
            {
                this.InitializeThemeAsync();
            }
        }

        [SuppressMessage(
            "Microsoft.Design",
            "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "At the root of viewmodels as commands can't let exceptions propagate since no caller frames left.")]
        private void Add_Click()
        {
            // The guard makes repeated calls no-ops, so the stored metadata is never overwritten.
            if (!settings.IsEntityAdded(partnerPageMetadataProvider.SourceId, EntityTypes.source))
            {
                settings.AddItemToEntity(partnerPageMetadataProvider.SourceId, EntityTypes.source, entityMetadata);
                ToggleFavoriteButtons(false);
            }
        }

        [SuppressMessage(
            "Microsoft.Design",
            "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "At the root of viewmodels as commands can't let exceptions propagate since no caller frames left.")]
        private void Delete_Click()
        {
            // Removes without checking first. A tile manager is dereferenced below; this command
            // is enabled only through the toggles, which run only once a tile manager exists.
            settings.RemoveItemFromEntity(partnerPageMetadataProvider.SourceId, EntityTypes.source);
            ToggleFavoriteButtons(true);

            // Also unpin this item from the start page if it's already pinned.
            if (this.tileManager.IsPagePinned())
            {
                // Unpinning here means an unfavourited source is not left pinned to the start
                // page.
                this.tileManager.UnpinPage();
                TogglePinnedButtons(true);
            }
        }

        private void ToggleFavoriteButtons(bool showAddButton)
        {
            // Example: true enables Add and disables Delete; false does the reverse.
            this.AddCommand.CanExecuteValue = showAddButton;
            this.DeleteCommand.CanExecuteValue = !showAddButton;
        }        

        private void TogglePinnedButtons(bool showPinButton)
        {
            this.PinCommand.CanExecuteValue = showPinButton;
            this.UnPinCommand.CanExecuteValue = !showPinButton;
        }
        
        [SuppressMessage(
            "Microsoft.Design",
            "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "At the root of viewmodels as commands can't let exceptions propagate since no caller frames left.")]
        private void AddAndPinTile()
        {
            // An empty title does nothing. Pinning also favourites the source through Add_Click,
            // which is a no-op when it is already added.
            if (!string.IsNullOrEmpty(this.Title))
            {
                // If this section isn't already pinned, try adding it to the list of favorites, too.
                this.Add_Click();
                // The tile manager receives the current Title, since Title may have changed after
                // the manager was resolved.
                this.tileManager.Title = this.Title;
                this.tileManager.PinPage();
                TogglePinnedButtons(false);
            }
        }

        [SuppressMessage(
            "Microsoft.Design",
            "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "At the root of viewmodels as commands can't let exceptions propagate since no caller frames left.")]
        private void UnPinTile()
        {
            // Unpinning leaves the favourite in place; only Delete_Click removes both.
            this.tileManager.UnpinPage();
            TogglePinnedButtons(true);
        }
    }
}
