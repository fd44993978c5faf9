/*
 * Holds the outcome of a search: a grammar match that is null until set, and a list of entity
 * matches that starts empty rather than null.
 */
namespace Microsoft.SpeechService.Client.AppSearch
{
    using System.Collections.Generic;

    public sealed class SearchResult
    {
        public SearchResult()
        {
            this.GrammarMatch = null;
            this.EntityMatches = new List<LookupResult>();
        }

        public LookupResult GrammarMatch
        {
            get;
            set;
        }

        public IList<LookupResult> EntityMatches
        {
            get;
            set;
        }
    }
}
