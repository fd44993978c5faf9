namespace ValmeTec.Phone.Common
{
    /// <summary>
    /// Panels whose items the user can drag to reorder.
    /// </summary>
    public interface IReorderablePanel
    {
        /// <summary>
        /// Gets or sets whether reordering is enabled on the items.
        /// </summary>
        bool IsReorderEnabled { get; set; }
    }
}
