// Stand-in for XNA's Guide message box on the phone: a box is shown until the user (the host, or a
// test) presses one of its buttons or dismisses it; then the caller's callback runs and
// EndShowMessageBox gives the button's index, or null when dismissed.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum MessageBoxIcon
    {
        None,
        Error,
        Warning,
        Alert
    }

    public static class Guide
    {
        /// <summary>The box on the screen, if any.</summary>
        internal static MessageBox Shown { get; private set; }

        public static IAsyncResult BeginShowMessageBox(string title, string text, IEnumerable<string> buttons, int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            Shown = new MessageBox(title, text, new List<string>(buttons), callback, state);
            return Shown;
        }

        public static int? EndShowMessageBox(IAsyncResult result)
        {
            MessageBox box = (MessageBox)result;
            box.AsyncWaitHandle.WaitOne();
            return box.Pressed;
        }

        /// <summary>The user presses a button of the box shown (null: dismisses it).</summary>
        internal static void Press(int? button)
        {
            MessageBox box = Shown;
            Shown = null;
            box.Pressed = button;
            box.Done.Set();
            box.Callback?.Invoke(box);
        }

        internal sealed class MessageBox : IAsyncResult
        {
            internal readonly ManualResetEvent Done = new ManualResetEvent(false);

            internal MessageBox(string title, string text, IList<string> buttons, AsyncCallback callback, object state)
            {
                Title = title;
                Text = text;
                Buttons = buttons;
                Callback = callback;
                AsyncState = state;
            }

            internal string Title { get; }
            internal string Text { get; }
            internal IList<string> Buttons { get; }
            internal AsyncCallback Callback { get; }
            internal int? Pressed { get; set; }

            public object AsyncState { get; }
            public WaitHandle AsyncWaitHandle => Done;
            public bool CompletedSynchronously => false;
            public bool IsCompleted => Done.WaitOne(0);
        }
    }
}
