namespace BackgroundServices
{
    /// <summary>
    /// One tile's content from the CMS tile feed: the wide (310x150), medium (150x150) and large
    /// (310x310) pictures and the headline.
    /// </summary>
    public class CMSTileData
    {
        public string ImageUri1 { get; set; }
        public string ImageUri2 { get; set; }
        public string ImageUri3 { get; set; }
        public string Headline { get; set; }
    }
}
