/*
 * Data class for a news cluster, where only CategoryKey and Market receive generated words when
 * mocked.
 */
using ValmeTec.Phone.Common.Mock;
using System;

namespace ValmeTec.Phone.Common.Models
{
    public class NewsClusterDefinition
    {
        public string Guid { get; set; }

        public string Title { get; set; }

        [Word]
        public string CategoryKey { get; set; }

        [Word]
        public string Market { get; set; }

    }
}
