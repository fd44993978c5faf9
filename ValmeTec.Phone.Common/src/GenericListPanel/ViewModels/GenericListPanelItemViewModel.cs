/*
 * Wraps one item model for binding: Type, Data and HashCode read and write the wrapped model
 * directly, and the Navigate command opens the model's TargetUri. A TargetUri starting with "http"
 * goes to the web browser through the launcher service, and any other non-empty value goes to
 * in-app navigation. IsClickable applies the same null-or-empty check, so an item reports itself
 * clickable exactly when Navigate would act.
 */
namespace ValmeTec.Phone.Common.GenericListPanel.ViewModels
{
    using ValmeTec.Phone.Common.GenericListPanel.Models;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// View model with model to be injected
    /// </summary>
    public class GenericListPanelItemViewModel : IGenericListPanelItem
    {

        #region Properties

        /// <summary>
        /// Private, so the wrapped model can only be supplied through the constructor.
        /// </summary>
        private GenericListPanelItemModel Model { get; set; }

        public bool IsClickable
        {
            get
            {
                if (this.Model != null && !string.IsNullOrEmpty(this.Model.TargetUri))
                {
                    return true;
                }
                else
                {
                    return false;
                }

            }
        }

        public string Type
        {
            get
            {
                return Model.Type;
            }

            set
            {
                Model.Type = value;
            }
        }

        public object Data
        {
            get
            {
                return Model.Data;
            }

            set
            {
                Model.Data = value;
            }
        }

        public long HashCode
        {
            get
            {
                return Model.HashCode;
            }

            set
            {
                Model.HashCode = value;
            }
        }

        public RelayCommand Navigate { get; set; }

        public IDictionary<string, string> HintAttributeDictionary { get; set; }
        #endregion

        public GenericListPanelItemViewModel(
            GenericListPanelItemModel model,
            INavigationService navService,
            ILauncherService launcherService)
        {
            this.Model = model;
            this.HintAttributeDictionary = new Dictionary<string, string>();

            // The command ignores its parameter and uses the constructor's model; the "http"
            // prefix also matches "https" addresses.
            Navigate = new RelayCommand((m) =>
            {
                if (model != null && !string.IsNullOrEmpty(model.TargetUri))
                {
                    if (model.TargetUri.StartsWith("http"))
                    {
                        launcherService.LaunchWebBrowser(model.TargetUri);
                    }
                    else
                    {
                        navService.Navigate(model.TargetUri, "Navigation");
                    }
                }
            });
        }

    }
}
