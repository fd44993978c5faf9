/*
 * Holds one section entry that PartnerPanelsProvider creates for each cluster left over after its
 * first panels; the string properties carry the Word attribute and SplitIndex does not.
 */
using ValmeTec.Phone.Common.Mock;

namespace ValmeTec.Phone.Common.Models
{
    public sealed class SectionModel
    {
        public SectionModel(string name, string id, string parentId, int splitIndex, string region)
        {
            Name = name;
            ParentId = parentId;
            Id = id;
            SplitIndex = splitIndex;
            Region = region;
        }

        [Word]
        public string Name { get; set; }

        [Word]
        public string ParentId { get; set; }

        [Word]
        public string Id { get; set; }

        [Word]
        public string Region { get; set; }

        /// <summary>
        /// PartnerPanelsProvider always passes its own split threshold here, which is 3.
        /// </summary>
        public int SplitIndex { get; set; }
    }
}
