namespace Platform.Instrumentation
{
    /// <summary>
    /// Attributes for Content Views.
    /// </summary>
    public enum AttributesForContentView
    {
        /// <summary>
        /// The type of the content.
        /// </summary>.
        ContentType,

        /// <summary>
        /// The Slug of the page being navigated to.
        /// </summary>
        SourceName,

        /// <summary>
        /// The Slug of the ExtraInfoPageBinding if it is not null!
        /// </summary>
        Slug
    }

    /// <summary>
    /// Attributes for Search telemetry events.
    /// </summary>
    public enum AttributesForSearch
    {
        /// <summary>
        /// The category code in SearchData.
        /// </summary>
        CategoryCode,

        /// <summary>
        /// The details of the Content Type in the SearchData
        /// 
        /// Each Scenario will have their own entities here.
        /// </summary>
        Details
    }
}
