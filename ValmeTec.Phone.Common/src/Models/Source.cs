/*
 * Enumerations classifying where content comes from and what kind of entity an item is.
 */
namespace ValmeTec.Phone.Common.Models
{
    using ValmeTec.Phone.Common.Settings;
    using ValmeTec.Phone.Common.Utils;

    using Client.Types.CommonJson;
    public enum SourceType
    {
        BDI,
        Featured,
        RSS
    }

    public enum EntityType { Article, Video, Slideshow, RSS, BDI, Ad, Unknown }
}
