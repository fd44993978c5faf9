// Stand-in for the phone's launchers (Microsoft.Phone.Tasks): the e-mail compose screen. The phone's
// mail app is not rebuilt; Show prints the mail it would open.
using System;

namespace Microsoft.Phone.Tasks
{
    public sealed class EmailComposeTask
    {
        public string Subject { get; set; }
        public string Body { get; set; }
        public string To { get; set; }
        public string Cc { get; set; }
        public string Bcc { get; set; }

        public void Show()
        {
            Console.WriteLine("email compose: to {0}; cc {1}; subject {2}", To, Cc, Subject);
            Console.WriteLine(Body);
        }
    }
}
