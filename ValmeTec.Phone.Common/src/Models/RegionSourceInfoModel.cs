/*
 * Data class whose two region fields each receive a generated word when mocked.
 */
using ValmeTec.Phone.Common.Mock;

namespace ValmeTec.Phone.Common.Models
{
    public class RegionSourceInfoModel
    {
        [Word]
        public string RegionId { get; set; }

        [Word]
        public string RegionName { get; set; }
    }
}
