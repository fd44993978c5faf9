/*
 * Pairs a search key with the position of the entity it leads to in SearchIndex's entity list.
 */
namespace Microsoft.SpeechService.Client.AppSearch
{
    public struct IndexEntry
    {
        public string Key;
        public int ValueIndex;
    }
}
