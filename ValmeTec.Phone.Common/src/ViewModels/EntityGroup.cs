/*
 * Wraps a titled group of entity view models for a grouped list and adds pin state and
 * context-menu commands to it. The constructor passes the title, items and navigate command to the
 * base group. It also creates one EntityGroupItem to hold the bindable CanPin, CanUnPin and
 * IsContextMenuEnabled flags, and seeds the pin flags from the tile manager. The Delete, Pin and
 * UnPin commands stay null until SetContextMenuCommands is called. Each of them then logs the user
 * action and passes this group to the caller's action.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using System.Collections.ObjectModel;

namespace ValmeTec.Phone.Common.ViewModels
{
    public sealed class EntityGroup : Group<EntityViewModel>
    {
        /// <summary>
        /// Gets or sets Tile Manager
        /// </summary>
        public ITileManager TileManager
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets Entity Group item
        /// </summary>
        public EntityGroupItem GroupItem
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets Delete Command
        /// </summary>
        public RelayCommand DeleteCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets Pin Command
        /// </summary>
        public RelayCommand PinCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets UnPin Command
        /// </summary>
        public RelayCommand UnPinCommand
        {
            get;
            private set;
        }
        
        public EntityGroup(string title, ObservableCollection<EntityViewModel> items, ICommand navigate, ITileManager tileManager, bool isContextMenuEnabled = false)
            : base(title, items, navigate)
        {
            this.TileManager = tileManager;
            this.GroupItem = new EntityGroupItem();

            // Without a tile manager the pin state is unknown, so CanPin and CanUnPin both keep
            // their default of false until UpdatePinState is called.
            if (tileManager != null)
            {
                this.UpdatePinState(tileManager.IsPagePinned());
            }

            this.GroupItem.IsContextMenuEnabled = isContextMenuEnabled;
        }

        /// <summary>
        /// Updates the pin state of the group.
        /// </summary>
        /// <param name="isPinned">True if the current group is pinned, false otherwise</param>
        public void UpdatePinState(bool isPinned)
        {
            if (this.GroupItem != null)
            {
                // After this call the two flags are always opposite: pinned gives CanPin false and
                // CanUnPin true, so the menu offers only the action that applies.
                this.GroupItem.CanPin = !isPinned;
                this.GroupItem.CanUnPin = isPinned;
            }
        }

        /// <summary>
        /// Sets Context Menu Commands
        /// </summary>
        /// <param name="actionDictionary">Action Dictionary</param>
        public void SetContextMenuCommands(Dictionary<string, Action<EntityGroup>> actionDictionary)
        {
            if (actionDictionary != null)
            {
                // The dictionary indexer throws KeyNotFoundException when a key is absent, so all
                // three keys must be present. Mapping a key to null instead leaves that command
                // null.
                Action<EntityGroup> deleteAction = actionDictionary["Delete"];
                if (deleteAction != null)
                {
                    // The command parameter is ignored; the action always receives this group,
                    // after the user action is logged.
                    this.DeleteCommand = new RelayCommand(item =>
                    {
                         ApplicationService.InstrumentationService.LogUserAction("GroupedEntityListPanels", "ContextMenu", "DeleteItem");
                         deleteAction.Invoke(this);
                    });
                }

                Action<EntityGroup> pinAction = actionDictionary["Pin"];
                if (pinAction != null)
                {
                    this.PinCommand = new RelayCommand(item =>
                    {
                        ApplicationService.InstrumentationService.LogUserAction("GroupedEntityListPanels", "ContextMenu", "PinItem");
                        pinAction.Invoke(this);
                    });
                }

                Action<EntityGroup> unpinAction = actionDictionary["UnPin"];
                if (unpinAction != null)
                {
                    this.UnPinCommand = new RelayCommand(item =>
                    {
                        ApplicationService.InstrumentationService.LogUserAction("GroupedEntityListPanels", "ContextMenu", "UnPinItem");
                        unpinAction.Invoke(this);
                    });
                }
            }
        }
    }
}
