namespace ValmeTec.Phone.Common
{
    /// <summary>
    /// Details of a memory checkpoint.
    /// </summary>
    internal sealed class MemoryCheckpoint
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MemoryCheckpoint" /> class.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="memoryUsage">The memory usage.</param>
        internal MemoryCheckpoint(string text, long memoryUsage)
        {
            // Both values are set only here and are read-only afterwards, so a checkpoint always
            // keeps the text and the memory figure recorded together.
            this.Text = text;
            this.MemoryUsage = memoryUsage;
        }

        /// <summary>
        /// Gets the text.
        /// </summary>
        /// <value>The text.</value>
        public string Text { get; private set; }

        /// <summary>
        /// Gets the memory usage.
        /// </summary>
        /// <value>The memory usage.</value>
        public long MemoryUsage { get; private set; }
    }
}
