namespace ValmeTec.Phone.Common.ViewModels
{
    /// <summary>
    /// Bindable state for a group's context menu: whether pin, unpin and the menu itself are
    /// available.
    /// </summary>
    public sealed class EntityGroupItem : ViewModelBase
    {
        private bool canPin;
        private bool canUnPin;
        private bool isContextMenuEnabled;

        /// <summary>
        /// Gets or sets a value indicating whether the underlying group can pin
        /// </summary>
        public bool CanPin
        {
            get
            {
                return this.canPin;
            }

            set
            {
                // SetProperty raises change notification under the property name, which must match
                // the property for bindings to update.
                this.SetProperty(ref this.canPin, value, "CanPin");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the underlying group can unpin
        /// </summary>
        public bool CanUnPin
        {
            get
            {
                return this.canUnPin;
            }

            set
            {
                this.SetProperty(ref this.canUnPin, value, "CanUnPin");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the context menu of any item in this group is enabled.
        /// </summary>
        public bool IsContextMenuEnabled
        {
            get
            {
                return this.isContextMenuEnabled;
            }

            set
            {
                this.SetProperty(ref this.isContextMenuEnabled, value, "IsContextMenuEnabled");
            }
        }
    }
}
