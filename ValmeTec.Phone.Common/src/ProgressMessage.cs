/*
 * Progress message holding its text, a timeout in milliseconds and a flag for being replaced by
 * the next message. All properties have private setters, so they stay fixed once constructed.
 */
using System;

namespace ValmeTec.Phone.Common
{
    internal class ProgressMessage
    {
        public Guid Id { get; private set; }

        public string Message { get; private set; }

        public int TimeoutInMs { get; private set; }

        public bool ChangeOnNextMessage { get; private set; }

        public ProgressMessage(string message, int timeout, bool changeOnNextMessage)
        {
            this.Message = message;
            this.TimeoutInMs = timeout;
            this.ChangeOnNextMessage = changeOnNextMessage;
        }
    }
}
