namespace ValmeTec.Phone.Common.Mock
{
    using System;

    /// <summary>
    /// Marks a property as a composition of several mocked items.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public sealed class CompositionAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CompositionAttribute" /> class.
        /// </summary>
        /// <param name="count">The number of items.</param>
        public CompositionAttribute(int count)
        {
            // The count is kept exactly as given. Zero or negative values are not rejected here.
            this.Count = count;
        }

        /// <summary>
        /// Gets the number of items.
        /// </summary>
        /// <value>The count.</value>
        public int Count { get; private set; }
    }
}
