/*
 * Day spans whose underlying integer values equal their day counts: 0, 1, 2.
 */
namespace ValmeTec.Sports.Services.TypeDefs
{
    public enum DaysRange
    {
        Zero,
        OneDay,
        TwoDays
    }
}
