/*
 * Season phases in lowercase: pre, regular and post, in that order.
 */
namespace ValmeTec.Sports.Services.TypeDefs
{
    public enum SeasonType
    {
        pre, regular, post
    }
}
