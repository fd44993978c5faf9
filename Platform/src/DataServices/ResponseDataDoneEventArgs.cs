/*
 * Carries a response's bundle id, token and failure flag as event data; ResponseData.Done raises
 * its ResponseDataDone event with one built from these values.
 */
using System;

namespace Platform.DataServices
{
    internal class ResponseDataDoneEventArgs : EventArgs
    {
        internal ResponseDataDoneEventArgs(string bundleId, string token, bool responseFailed)
        {
            this.BundleId = bundleId;
            this.Token = token;
            this.ResponseFailed = responseFailed;
        }

        internal string BundleId { get; set; }

        internal string Token { get; set; }

        internal bool ResponseFailed { get; set; }
    }
}
