namespace ValmeTec.Phone.Common
{
    /// <summary>
    /// Whether the app launched fresh or resumed.
    /// </summary>
    public enum ApplicationStartMode
    {
        Start,
        Resume
    }
}
