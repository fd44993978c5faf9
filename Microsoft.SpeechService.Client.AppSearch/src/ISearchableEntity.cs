/*
 * Declares an entity that an index can list under its name and alternate names, found by id, and
 * tested against a filter or a grammar match rule. It also carries attributes, its type as written
 * in the grammar, and text and an image link for showing it as a suggestion.
 */
namespace Microsoft.SpeechService.Client.AppSearch
{
    using System.Collections.Generic;

    public interface ISearchableEntity
    {
        string Id { get; }

        string Type { get; }

        string Name { get; }

        IEnumerable<string> AltNames { get; }

        IDictionary<string, string> Attributes { get; }

        string TypeAsInGrammar { get; }

        string SuggestionImageUrl { get; }

        string SuggestionDescription { get; }

        bool DoesSatisfy(Filter filter);

        bool DoesSatisfyRule(GrammarItemMatchRule rule);
    }
}
