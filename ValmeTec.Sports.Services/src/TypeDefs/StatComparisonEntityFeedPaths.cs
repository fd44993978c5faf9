namespace ValmeTec.Sports.Services.TypeDefs
{

    /// <summary>
    /// Represents an immutable definition of the feed paths that are required to retrieve an entity's stat data.
    /// Stat Comparison: Entity referes to both the team and player in the context of the Comparison modules. 
    /// </summary>
    public sealed class StatComparisonEntityFeedPaths
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the StatComparisonEntityFeedPaths class.
        /// </summary>
        public StatComparisonEntityFeedPaths()
        {
            // The default instance uses empty strings, so the display name is not null unless the
            // other constructor is passed null.
            this.DisplayName = string.Empty;
            this.FirstEntityFeedPaths = string.Empty;
            this.SecondEntityFeedPaths = string.Empty;
        }

        /// <summary>
        /// Initializes a new instance of the StatComparisonEntityFeedPaths class.
        /// </summary>
        /// <param name="displayName">display name to use for this comparison</param>
        /// <param name="firstEntityFeedPaths">feed paths to retrieve the first item's data. Has form <subItemName>/<statName></param>
        /// <param name="secondEntityFeedPaths">feed paths to retrieve the second item's data. Has form <subItemName>/<statName></param>
        public StatComparisonEntityFeedPaths(string displayName, string firstEntityFeedPaths, string secondEntityFeedPaths)
        {
            // Values are stored as passed, null included; the private setters keep the object
            // unchanged after construction.
            this.DisplayName = displayName;
            this.FirstEntityFeedPaths = firstEntityFeedPaths;
            this.SecondEntityFeedPaths = secondEntityFeedPaths;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets the display name of the stat, a null-value means the name is not established.
        /// </summary>
        public string DisplayName { get; private set; }

        /// <summary>
        /// Gets the feed paths to retrieve the first item's stat
        /// </summary>
        public string FirstEntityFeedPaths { get; private set; }

        /// <summary>
        /// Gets the feed paths to retrieve the second item's stat
        /// </summary>
        public string SecondEntityFeedPaths { get; private set; }
        #endregion
    }
}
