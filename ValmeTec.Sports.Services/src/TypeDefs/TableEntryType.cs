namespace ValmeTec.Sports.Services.TypeDefs
{
    /// <summary>
    /// Whether a table cell holds an image or text.
    /// </summary>
    public enum TableEntryType
    {
        ImageData,
        TextData,
        NotSet
    }
}
