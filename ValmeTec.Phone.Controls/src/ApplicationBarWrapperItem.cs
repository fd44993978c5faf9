/*
 * Wraps one phone bar item so that it can be declared in XAML before the bar exists. Text, IconUri
 * and Command are kept in fields and pushed to the real item once AddToApplicationBar has made it.
 * The command's CanExecuteChanged keeps the item's IsEnabled in step, and a click raises the
 * wrapper's Tapped before it runs the command.
 */
namespace ValmeTec.Phone.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Input;
    using Microsoft.Phone.Shell;

    /// <summary>
    /// An item of an application bar that runs its command when tapped; it is enabled while the
    /// command can execute.
    /// </summary>
    public abstract class ApplicationBarWrapperItem : FrameworkElement
    {
        private ICommand command;

        private string text;

        public string Text
        {
            get
            {
                return this.text;
            }

            set
            {
                this.text = value;
                if (this.Item != null)
                {
                    this.Item.Text = value;
                }
            }
        }

        public ICommand Command
        {
            get
            {
                return this.command;
            }

            // The old command is unhooked so that it no longer toggles this item, and the refresh
            // at the end applies the new command's state at once.
            set
            {
                if (this.command != null)
                {
                    this.command.CanExecuteChanged -= this.OnCanExecuteChanged;
                }

                this.command = value;
                if (this.command != null)
                {
                    this.command.CanExecuteChanged += this.OnCanExecuteChanged;
                }

                this.OnCanExecuteChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>The phone's item this one stands for, once added to a bar.</summary>
        protected ApplicationBarMenuItem Item { get; private set; }

        protected IApplicationBar Bar { get; private set; }

        public void AddToApplicationBar(IApplicationBar applicationBar)
        {
            // Bar must be set before CreateItem, because the subclasses add the new item to Bar's
            // MenuItems or Buttons.
            this.Bar = applicationBar;
            this.Item = this.CreateItem();
            this.Item.Text = this.text;
            this.Item.Click += this.OnClick;
            // Applies the current command's state to the freshly made item.
            this.OnCanExecuteChanged(this, EventArgs.Empty);
        }

        protected abstract ApplicationBarMenuItem CreateItem();

        protected virtual void OnCanExecuteChanged(object sender, EventArgs e)
        {
            if (this.Item != null)
            {
                // With no command, the item stays enabled.
                this.Item.IsEnabled = this.command == null || this.command.CanExecute(null);
            }
        }

        private void OnClick(object sender, EventArgs e)
        {
            (this.Parent as ApplicationBarWrapper)?.OnTapped(this);
            // Tapped has already been raised, whether or not the command can run. The command is
            // checked again here because its state can change after IsEnabled was set.
            if (this.command != null && this.command.CanExecute(null))
            {
                this.command.Execute(null);
            }
        }
    }

    public class ApplicationBarWrapperMenuItem : ApplicationBarWrapperItem
    {
        protected override ApplicationBarMenuItem CreateItem()
        {
            ApplicationBarMenuItem item = new ApplicationBarMenuItem();
            this.Bar.MenuItems.Add(item);
            return item;
        }
    }

    /// <summary>A button of an application bar; with HideWhenDisabled it leaves the bar while its command can't execute.</summary>
    public class ApplicationBarWrapperIconButton : ApplicationBarWrapperItem
    {
        private Uri iconUri;

        public Uri IconUri
        {
            get
            {
                return this.iconUri;
            }

            set
            {
                this.iconUri = value;
                // The cast holds because CreateItem in this class makes an
                // ApplicationBarIconButton.
                if (this.Item != null)
                {
                    ((ApplicationBarIconButton)this.Item).IconUri = value;
                }
            }
        }

        public bool HideWhenDisabled { get; set; }

        protected override ApplicationBarMenuItem CreateItem()
        {
            ApplicationBarIconButton button = new ApplicationBarIconButton { IconUri = this.iconUri };
            this.Bar.Buttons.Add(button);
            return button;
        }

        protected override void OnCanExecuteChanged(object sender, EventArgs e)
        {
            base.OnCanExecuteChanged(sender, e);
            // HideWhenDisabled acts only once the item exists, and only on a later state change or
            // command set.
            if (this.Item == null || !this.HideWhenDisabled)
            {
                return;
            }

            // The Contains check keeps the button from being added twice or removed when it is
            // already gone. Re-adding appends the button, so it can come back at the end of the
            // buttons.
            bool shown = this.Bar.Buttons.Contains(this.Item);
            if (this.Item.IsEnabled && !shown)
            {
                this.Bar.Buttons.Add(this.Item);
            }
            else if (!this.Item.IsEnabled && shown)
            {
                this.Bar.Buttons.Remove(this.Item);
            }
        }
    }
}
