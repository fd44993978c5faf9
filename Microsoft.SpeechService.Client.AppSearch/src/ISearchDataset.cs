/*
 * Declares the data a search draws on: a grammar, an index over grammar matches, an ordered list
 * of entity types, a separate index for each entity type, and lookup of one entity by id and type.
 */
namespace Microsoft.SpeechService.Client.AppSearch
{
    using System.Collections.Generic;

    public interface ISearchDataset
    {
        ISearchIndex GrammarMatchIndex { get; }

        AppSearchGrammarResponse Grammar { get; }

        IList<string> OrderedEntityTypes { get; }

        ISearchIndex GetEntityIndex(string entityType);

        ISearchableEntity GetEntity(string id, string entityType);
    }
}
