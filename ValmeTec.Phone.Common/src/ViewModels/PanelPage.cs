using ValmeTec.Phone.Controls;

namespace ValmeTec.Phone.Common.ViewModels
{
    /// <summary>
    /// Provides functionality for the page that contains only panel.
    /// </summary>
    public class PanelPage : PageBase
    {
        private IPanelViewModel panel;

        /// <summary>
        /// Gets or sets the panel.
        /// </summary>
        /// <value>
        /// The panel.
        /// </value>
        public IPanelViewModel Panel
        {
            get { return this.panel; }
            set
            {
                this.SetProperty(ref this.panel, value, "Panel");
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PanelPage" /> class.
        /// </summary>
        /// <param name="panel">The panel to show.</param>
        public PanelPage(IPanelViewModel panel)
            : base(true)
        {
            // The panel is stored first and then realized, so the view has its panel before
            // realization begins.
            this.Panel = panel;

            // Only panels implementing IVirtualized are realized, and only once, when the page is
            // built.
            IVirtualized virtualized = panel as IVirtualized;
            if (virtualized != null)
            {
                virtualized.Realize();
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PanelPage" /> class.
        /// </summary>
        /// <param name="panel">The panel to show.</param>
        /// <param name="title">The title.</param>
        public PanelPage(IPanelViewModel panel, string title)
            : this(panel)
        {
            // Set after the chained constructor runs, so the panel is already assigned and
            // realized.
            this.Title = title;
        }

        public override void OnReturn()
        {
            base.OnReturn();
            // Each lifecycle call goes to the base page first and then to the panel, and only if
            // the panel is an INavigationTarget.
            INavigationTarget target = this.panel as INavigationTarget;
            if (target != null)
            {
                target.OnReturn();
            }
        }

        public override void OnResume()
        {
            base.OnResume();
            INavigationTarget target = this.Panel as INavigationTarget;
            if (target != null)
            {
                target.OnResume();
            }
        }

        public override void OnSuspend()
        {
            base.OnSuspend();
            INavigationTarget target = this.Panel as INavigationTarget;
            if (target != null)
            {
                target.OnSuspend();
            }
        }

        public override void OnConnected()
        {
            base.OnConnected();
            INavigationTarget target = this.Panel as INavigationTarget;
            if (target != null)
            {
                target.OnConnected();
            }
        }

        public override void OnDisconnected()
        {
            base.OnDisconnected();
            INavigationTarget target = this.Panel as INavigationTarget;
            if (target != null)
            {
                target.OnDisconnected();
            }
        }
    }
}
