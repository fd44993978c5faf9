using System;
using System.Collections.Generic;

namespace Microsoft.SpeechService.Client.AppSearch
{
    /// <summary>
    /// This struct contains the output of entity extraction, which consists of an 
    /// interpretation string and the resolved entities.
    /// </summary>
    internal struct EntityExtractionOutput
    {
        /// <summary>
        /// The query text after entity resolution, paired with the entities resolved from it.
        /// </summary>
        internal string EntityResolvedQuery;
        internal List<Tuple<string, LookupResult>> ResolvedEntities;

        /// <summary>
        /// Both fields are stored as given; a default instance of the struct leaves both null.
        /// </summary>
        internal EntityExtractionOutput(string entityResolvedQuery, List<Tuple<string, LookupResult>> resolvedEntities)
        {
            EntityResolvedQuery = entityResolvedQuery;
            ResolvedEntities = resolvedEntities;
        }
    }
}
