/*
 * Plain data class that pairs a style name with untyped content.
 */
using ValmeTec.Phone.Common.Mock;

namespace ValmeTec.Phone.Common.Models
{
    public sealed class PartnerStyleModel
    {
        public string Name { get; set; }

        public object Content { get; set; }
    }
}
