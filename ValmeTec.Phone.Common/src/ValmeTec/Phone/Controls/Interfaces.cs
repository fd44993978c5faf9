namespace ValmeTec.Phone.Controls
{
    using System;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using System.Windows.Media;

    /// <summary>
    /// Marks a view model.
    /// </summary>
    public interface IViewModel
    {
    }

    /// <summary>
    /// A panel that loads its content only while it is realized.
    /// </summary>
    public interface IVirtualized
    {
        bool IsVirtualized { get; }

        void Realize();

        void Virtualize();

        Task Prefetch();
    }

    /// <summary>
    /// An item of a news list.
    /// </summary>
    public interface INewsItem
    {
    }

    public enum NewsItemType
    {
        Story,
        Photo,
        Slideshow,
        Video,
        Ad,
        NSEAd
    }

    /// <summary>
    /// A hero story.
    /// </summary>
    public interface IHero
    {
    }

    public enum HeroType
    {
        General,
        BreakingNews,
        DevelopingStory
    }

    /// <summary>
    /// A command that runs an action; whether it can run is set from outside.
    /// </summary>
    public class DelegateExecuteCommand : ICommand
    {
        private readonly Action execute;
        private bool canExecuteValue = true;

        public DelegateExecuteCommand(Action execute)
        {
            this.execute = execute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecuteValue
        {
            get
            {
                return canExecuteValue;
            }

            set
            {
                canExecuteValue = value;
                CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public bool CanExecute(object parameter)
        {
            return canExecuteValue;
        }

        public void Execute(object parameter)
        {
            execute();
        }
    }

    /// <summary>
    /// The in-app toast banner: its colours and icon, and the command a tap runs with the toast's
    /// navigation argument. It shows the toast that came last (its title and message) until tapped.
    /// </summary>
    public class ToastNotificationHelper
    {
        public ToastNotificationHelper(Color background, Color foreground, Uri icon, ICommand navigate)
        {
            Background = background;
            Foreground = foreground;
            Icon = icon;
            Navigate = navigate;
        }

        public Color Background { get; private set; }
        public Color Foreground { get; private set; }
        public Uri Icon { get; private set; }
        public ICommand Navigate { get; private set; }

        /// <summary>The toast shown (null when none is): its title, message and navigation argument.</summary>
        public string Title { get; private set; }
        public string Message { get; private set; }
        public string Param { get; private set; }

        public void Show(string title, string message, string param)
        {
            Title = title;
            Message = message;
            Param = param;
        }

        /// <summary>The user taps the banner: it closes, and the command runs with the toast's argument.</summary>
        public void Tap()
        {
            string param = Param;
            Title = Message = Param = null;
            Navigate.Execute(param);
        }
    }
}
