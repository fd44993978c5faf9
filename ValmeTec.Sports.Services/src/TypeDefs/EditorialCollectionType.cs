/*
 * Kinds of editorial collection, with Unknown as the final member.
 */
namespace ValmeTec.Sports.Services.TypeDefs
{
    public enum EditorialCollectionType
    {
        Recap,
        Preview,
        Magazine,
        Videos,
        Slideshows,
        Headlines,
        News,
        Cloud,
        Unknown
    }
}
