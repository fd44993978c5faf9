/*
 * Pairs a display name with a single FeedPaths string; both start as empty strings.
 */
namespace ValmeTec.Sports.Services.TypeDefs
{
    public sealed class StatFeedPaths
    {
        public StatFeedPaths()
        {
            DisplayName = string.Empty;
            FeedPaths = string.Empty;
        }
        public string DisplayName { get; set; }
        public string FeedPaths { get; set; }
    }
}
