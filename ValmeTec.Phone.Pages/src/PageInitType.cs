/*
 * Names three page initialization states, numbered 0 to 2.
 */
namespace ValmeTec.Phone.Pages.Views
{
    public enum PageInitType
    {
        Pending = 0,
        Initialized = 1,
        ResumeInitialized = 2
    }
}
