namespace ValmeTec.Phone.Common.ViewModels
{
    /// <summary>
    /// A panel that knows whether it is the one in view.
    /// </summary>
    public interface IFocusable
    {
        void Focus();

        void Blur();
    }
}
