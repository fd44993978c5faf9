// Stand-in for the phone's WinRT Windows.Phone.System.UserProfile: the lock screen's background
// picture and whether this app provides it (the user's choice, laid by the phone host's
// "lock-screen" command), kept in the app's isolated store.
using Microsoft.Phone;

namespace Windows.Phone.System.UserProfile
{
    public static class LockScreenManager
    {
        public static bool IsProvidedByCurrentApplication => LockScreen.State.Provider;
    }

    public static class LockScreen
    {
        const string FileName = "__LockScreen";

        /// <summary>Until the app sets one, the lock screen shows the app's packaged default picture.</summary>
        public static global::System.Uri GetImageUri()
        {
            return State.ImageUri ?? new global::System.Uri("ms-appx:///DefaultLockScreen.jpg");
        }

        public static void SetImageUri(global::System.Uri uri)
        {
            LockScreenState state = State;
            state.ImageUri = uri;
            State = state;
        }

        internal static LockScreenState State
        {
            get { return PhoneStore.Read<LockScreenState>(FileName) ?? new LockScreenState(); }
            set { PhoneStore.Write(FileName, value); }
        }
    }

    internal class LockScreenState
    {
        public bool Provider { get; set; }
        public global::System.Uri ImageUri { get; set; }
    }
}
