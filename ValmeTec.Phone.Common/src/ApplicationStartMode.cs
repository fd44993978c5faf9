namespace ValmeTec.Phone.Common
{
    /// <summary>
    /// Whether the app launched fresh, resumed, or came back to a page it had shown.
    /// </summary>
    public enum ApplicationStartMode
    {
        Start,
        Resume,
        Return
    }
}
