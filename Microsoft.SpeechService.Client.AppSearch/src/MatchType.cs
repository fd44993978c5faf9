/*
 * Selects whether a lookup key must start with the query or be equal to it.
 */
namespace Microsoft.SpeechService.Client.AppSearch
{
    public enum MatchType
    {
        Prefix,
        Exact
    }
}
