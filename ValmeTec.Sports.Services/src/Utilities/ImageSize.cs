/*
 * Enumerates four image sizes, FortyByForty (0) through Large (3).
 */
namespace ValmeTec.Sports.Services.Utilities
{
    public enum ImageSize
    {
        FortyByForty,
        Small,
        Medium,
        Large
    }
}
