/*
 * Defines a key, a value and a comparison kind; searches and lookups receive these to narrow which
 * entities they return.
 */
namespace Microsoft.SpeechService.Client.AppSearch
{
    public enum FilterType
    {
        Equals,
        NotEquals
    }

    public struct Filter
    {
        public string Key;
        public string Value;
        public FilterType Type;
    }
}
