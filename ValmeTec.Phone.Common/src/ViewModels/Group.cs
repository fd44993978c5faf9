namespace ValmeTec.Phone.Common.ViewModels
{
    using System;
    using System.Collections.ObjectModel;
    using System.Windows.Input;

    /// <summary>
    /// A ObservableCollection for Group.
    /// </summary>
    /// <typeparam name="T">The type of the Collection.</typeparam>
    public class Group<T> : ObservableCollection<T>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Group&lt;T&gt;"/> class.
        /// </summary>
        /// <param name="title">The title.</param>
        /// <param name="items">The items.</param>
        public Group(string title, ObservableCollection<T> items, ICommand navigate)
            : base(items)
        {
            // The base constructor copies items, so later changes to the passed collection are not
            // seen by this group.
            this.Title = title;
            this.Navigate = navigate;
        }

        /// <summary>
        /// Gets or sets title for Group.
        /// </summary>
        public string Title
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets navigate command
        /// </summary>
        public ICommand Navigate
        {
            get; 
            set;
        }

        public override int GetHashCode()
        {
            // Title must be non-null for hashing and equality; the items play no part.
            return this.Title.GetHashCode();
        }

        /// <summary>
        /// Overridden object comparer. Used to identify SourceGroupHead correctly when unpinning 
        /// </summary>
        /// <param name="obj">
        /// The object.
        /// </param>
        /// <returns>
        /// The 
        /// <see>
        ///   <cref>bool</cref>
        /// </see> object.
        /// </returns>
        public override bool Equals(object obj)
        {
            Group<T> sg = obj as Group<T>;
            if (sg == null)
            {
                return false;
            }

            // Titles compare ignoring case, so "World" and "world" are equal groups. A null title
            // on the other group throws.
            return sg.Title.Equals(this.Title, StringComparison.OrdinalIgnoreCase);
        }
    }
}
