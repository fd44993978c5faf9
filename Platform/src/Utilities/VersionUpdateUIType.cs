/*
 * Defines two update UI modes: none, or a forced update.
 */
namespace Platform.Utilities
{
    public enum VersionUpdateUIType
    {
        None,
        ForcedUpdate
    }
}
