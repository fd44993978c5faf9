namespace Microsoft.SpeechService.Client.AppSearch
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Default implementation of <see cref="ISearch"/>, <see cref="ISuggest"/>, and <see cref="IEntitySuggest"/> based on data in <see cref="ISearchDataset" />.
    /// </summary>
    public sealed class SearchBase : ISearch, ISuggest, IEntitySuggest
    {
        /// <summary>
        /// This member holds the <see cref="ISearchDataset"/> on which the queries are performed.
        /// </summary>
        private ISearchDataset searchDataset;

        /// <summary>
        /// This member holds the instance of <see cref="IEntitySuggest"/>. 
        /// </summary>
        private IEntitySuggest entitySuggester;

        /// <summary>
        /// Performs search for <paramref name="query"/> over specified <paramref name="filters"/>.
        /// </summary>
        /// <param name="query"> The query string</param>
        /// <param name="filters"> One or more filters to narrow down the search to specific entities. </param>
        /// <returns> The search result entities.</returns>
        public IEnumerable<SearchResult> Search(string query, IEnumerable<Filter> filters)
        {
            // A null, empty or whitespace query yields no results and never touches the dataset.
            if (!string.IsNullOrWhiteSpace(query))
            {
                // For exact match, which is also the longest match, we simply need to 
                // iterate through all entities in the dataset, find the exact match and
                // return it in the result.
                string normalizedQuery = Normalize(query);
                // Exact matches come first in the results, before any parse-based matches.
                IEnumerable<LookupResult> exactMatches = searchDataset.GrammarMatchIndex.Lookup(normalizedQuery, MatchType.Exact);
                foreach (LookupResult exactMatch in exactMatches)
                {
                    var matchCandidate = exactMatch.MatchingEntity as MatchCandidate;
                    // The candidate is checked against its own rules, since no entity has been
                    // extracted from the query at this point.
                    bool doesSatisfyRules = GrammarItemMatchRuleHelper.DoesSatisfyRules(matchCandidate, matchCandidate.InclusionRules, matchCandidate.ExclusionRules);
                    if (doesSatisfyRules)
                    {
                        yield return new SearchResult()
                        {
                            GrammarMatch = exactMatch,
                        };
                    }
                }

                // After the exact matches, we also try to do a longest match.
                // This might get super expensive. 
                // If the input is "YXYXY" and we find a match of size 1 by the time "X" is encountered, the time complexity of the algorithm would be O (N * k * M), 
                // where k is the surface form of the predicate "X", and M is the size of the index. Since M will go higher as the number of entities get higher, 
                // the performance of this algorithm decreases rapidly.
                IEnumerable<EntityExtractionOutput> parseResults = ExtractEntities(normalizedQuery, filters);
                foreach (EntityExtractionOutput parseResult in parseResults)
                {
                    // Only parses that reach an exact grammar item go on; a parse with no grammar
                    // match is skipped without ending the sequence.
                    LookupResult longestMatch = FindGrammarMatch(parseResult);
                    if (longestMatch != null)
                    {
                        var result = new SearchResult()
                        {
                            GrammarMatch = longestMatch,
                        };

                        // Ignore candidates which have rules that don't match the entities we extracted from the query.
                        foreach (var entityMatch in parseResult.ResolvedEntities)
                        {
                            var matchCandidate = longestMatch.MatchingEntity as MatchCandidate;
                            bool doesSatisfyRules = GrammarItemMatchRuleHelper.DoesSatisfyRules(entityMatch.Item2.MatchingEntity, matchCandidate.InclusionRules, matchCandidate.ExclusionRules);
                            // An entity is kept only if its grammar type occurs in the matched
                            // path, so an entity from another slot is not attached.
                            if (doesSatisfyRules && result.GrammarMatch.MatchingName.Contains(entityMatch.Item2.MatchingEntity.TypeAsInGrammar))
                            {
                                result.EntityMatches.Add(entityMatch.Item2);
                            }
                        }

                        // If none of the potential matches' rules are satisfied, skip this parse result
                        if (result.EntityMatches.Count() == 0)
                        {
                            // Skips only this parse: later parse results are still searched.
                            continue;
                        }

                        yield return result;
                    }
                }
            }
        }

        /// <summary>
        /// Performs suggestions for <paramref name="prefix"/> over specified <paramref name="filters"/>.
        /// </summary>
        /// <param name="prefix"> The prefix string</param>
        /// <param name="filters"> One or more filters to narrow down the search to specific entities. </param>
        /// <returns> The suggestion result entities.</returns>
        public IEnumerable<SearchSuggestion> Suggest(string prefix, IEnumerable<Filter> filters)
        {
            if (!string.IsNullOrWhiteSpace(prefix))
            {
                // The set holds every suggestion already yielded across all steps, so the same
                // suggestion is returned at most once; this relies on the equality that
                // SearchSuggestion defines.
                var suggestions = new HashSet<SearchSuggestion>();

                // Step 1: given grammar path prefix "<NAV.CONTACT.CALL><NAV.CONTACT.NAME> {<NAV.CONTACT.NAME>}", "<NAV.CONTACT.CALL><NAV.CONTACT.NAME>" is returned
                string normalizedPrefix = Normalize(prefix);
                foreach (LookupResult result in searchDataset.GrammarMatchIndex.Lookup(normalizedPrefix, MatchType.Prefix))
                {
                    var resultCandidate = result.MatchingEntity as MatchCandidate;
                    bool doesSatisfyRules = GrammarItemMatchRuleHelper.DoesSatisfyRules(resultCandidate, resultCandidate.InclusionRules, resultCandidate.ExclusionRules);
                    // Paths that still hold entity references are left out, as they can only be
                    // finished once an entity has been chosen.
                    if (!doesSatisfyRules || SearchGrammarHelper.HasEntityReferences(result.MatchingName))
                    {
                        continue;
                    }

                    var candidate = new SearchSuggestion(result.MatchingEntity.Name, result);
                    if (suggestions.Contains(candidate))
                    {
                        continue;
                    }

                    // The candidate is added to the set only after it is yielded, so if the caller
                    // stops enumerating early, it is never recorded.
                    yield return candidate;
                    suggestions.Add(candidate);
                }

                // Step 2: if prefix is "conta" and "Contact" is a valid entity class flavor in the grammar, return "Contact". Step 3 would continue on from here.
                var entityTypesPrefixMatches = new List<ISearchableEntity>();
                foreach (string entityType in searchDataset.OrderedEntityTypes)
                {
                    string entityTypeFlavorPath = string.Format(
                        SearchGrammarHelper.FlavorFormatString,
                        entityType.ToLowerInvariant());
                    // SingleOrDefault throws if the grammar holds more than one exact item for a
                    // flavor path.
                    LookupResult entityTypeFlavorLookupResult = searchDataset.GrammarMatchIndex.Lookup(entityTypeFlavorPath, MatchType.Exact).SingleOrDefault();
                    if (entityTypeFlavorLookupResult != null)
                    {
                        ISearchIndex entityIndex = searchDataset.GetEntityIndex(entityType);
                        // entityTypesPrefixMatches gathers entities from every type whose flavor
                        // appears in the grammar. Its count decides whether step 3 runs.
                        foreach (LookupResult entityLookupResult in entityIndex.Lookup(normalizedPrefix, MatchType.Prefix, filters))
                        {
                            // small optimization: early exit to eliminate unnecessary lookup of already-suggested entities
                            if (entityTypesPrefixMatches.Contains(entityLookupResult.MatchingEntity))
                            {
                                continue;
                            }

                            var entityMatchCandidate = entityTypeFlavorLookupResult.MatchingEntity as MatchCandidate;
                            bool doesSatisfyEntityRules = GrammarItemMatchRuleHelper.DoesSatisfyRules(entityLookupResult.MatchingEntity, entityMatchCandidate.InclusionRules, entityMatchCandidate.ExclusionRules);
                            if (!doesSatisfyEntityRules)
                            {
                                continue;
                            }

                            entityTypesPrefixMatches.Add(entityLookupResult.MatchingEntity);
                            var candidate = new SearchSuggestion(entityLookupResult.MatchingEntity.Name, entityTypeFlavorLookupResult);
                            candidate.EntityMatches.Add(entityLookupResult);
                            if (suggestions.Contains(candidate))
                            {
                                continue;
                            }

                            yield return candidate;
                            suggestions.Add(candidate);
                        }
                    }
                }

                // Step 3: if there are multiple entities with prefix, return nothing because by the time someone enters a space and enters a second entity, 
                // we'd be in E+ . below.
                if (entityTypesPrefixMatches.Count > 1)
                {
                    // With two or more candidate entities, the steps after this point are skipped.
                    yield break;
                }

                // Step 3: if there's exactly one entity with prefix, return the entity class name followed by space
                if (entityTypesPrefixMatches.Count == 1)
                {
                    ISearchableEntity entity = entityTypesPrefixMatches[0];

                    // Step 4 would continue on from here.
                    foreach (LookupResult grammarLookupResult in searchDataset.GrammarMatchIndex.Lookup(entity.TypeAsInGrammar, MatchType.Prefix))
                    {
                        // Skips the item that is only the entity type itself; that completion was
                        // already given in step 2.
                        if (entity.TypeAsInGrammar.Equals(grammarLookupResult.MatchingName))
                        {
                            continue;
                        }

                        // Only the first occurrence of the type is filled in with the entity name,
                        // so a path with a second reference of the same type is dropped by the
                        // check below.
                        string path = grammarLookupResult.MatchingName.ReplaceFirstOccurrence(entity.TypeAsInGrammar, entity.Name);
                        if (SearchGrammarHelper.HasEntityReferences(path))
                        {
                            // we don't want to suggest things that will generally get rejected because of remaining, unsolved grammar references.
                            continue;
                        }

                        var grammarMatchCandidate = grammarLookupResult.MatchingEntity as MatchCandidate;
                        bool doesSatisfyRules = GrammarItemMatchRuleHelper.DoesSatisfyRules(entity, grammarMatchCandidate.InclusionRules, grammarMatchCandidate.ExclusionRules);
                        if (!doesSatisfyRules)
                        {
                            continue;
                        }

                        var candidate = new SearchSuggestion(path, grammarLookupResult);
                        candidate.EntityMatches.Add(new LookupResult(entity.Name, entity));
                        if (suggestions.Contains(candidate))
                        {
                            continue;
                        }

                        yield return candidate;
                        suggestions.Add(candidate);
                    }

                    // With exactly one entity prefix match, suggestions end here and steps 4 to 6
                    // never run.
                    yield break;
                }

                // Step 4: if "Contact Jim " has been entered, call FindLongestMatch on "<NAV.CONTACT.CALL><NAV.CONTACT.NAME>", and since that is a valid path, we are done.
                // Otherwise, if someone typed "Contact Jim Sm", call FindLongestMatch on "Contact Jim Sm" and return "Contact Jim <NAV.CONTACT.NAME>"
                // extract entities from query
                EntityExtractionOutput entityExtractionOutput = ExtractEntities(normalizedPrefix, filters).FirstOrDefault();  

                // Step 4
                foreach (LookupResult suggestionMatch in searchDataset.GrammarMatchIndex.Lookup(entityExtractionOutput.EntityResolvedQuery, MatchType.Prefix))
                {
                    // When the query holds no entities there is nothing to fill in, so every
                    // grammar prefix match is skipped.
                    if (!entityExtractionOutput.ResolvedEntities.Any())
                    {
                        continue;
                    }

                    foreach (var entityMatch in entityExtractionOutput.ResolvedEntities)
                    {
                        string path = suggestionMatch.MatchingName.ReplaceFirstOccurrence(entityMatch.Item2.MatchingEntity.TypeAsInGrammar, entityMatch.Item2.MatchingEntity.Name);
                        if (SearchGrammarHelper.HasEntityReferences(path))
                        {
                            // we don't want to suggest things that will generally get rejected because of remaining, unsolved grammar references.
                            continue;
                        }

                        var matchCandidate = suggestionMatch.MatchingEntity as MatchCandidate;
                        bool doesSatisfyRules = GrammarItemMatchRuleHelper.DoesSatisfyRules(entityMatch.Item2.MatchingEntity, matchCandidate.InclusionRules, matchCandidate.ExclusionRules);
                        if (!doesSatisfyRules)
                        {
                            continue;
                        }

                        var candidate = new SearchSuggestion(path, suggestionMatch);
                        candidate.EntityMatches.Add(entityMatch.Item2);
                        if (suggestions.Contains(candidate))
                        {
                            continue;
                        }

                        yield return candidate;
                        suggestions.Add(candidate);
                    }
                }

                // Step 5: if there's a word extraneous in the query hanging at the end (i.e. "Open Add" or "Basketball game a"), call FindLongestMatch with the query, 
                // but only if there's a valid FindLongestMatch, and if one the entities we've extracted is an exact match to a potential result. Otherwise, we wouldn't return "Open Add Contact"
                // as a suggestion for query "Open Add Cont" because "Add" doesn't match an entity. And suffix would be empty if it was just autocomplete. 
                IList<string> words = WordBreaker.Instance.Break(entityExtractionOutput.EntityResolvedQuery);
                // This stays -1 when the query holds no entity reference; step 6 then uses the
                // whole query as the remainder.
                int lastEntityIndex = -1;
                for (int i = 0; i < words.Count(); i++)
                {
                    // Don't include the last entity; that's why the index is weird; we skip the first part of the query if it has an entity because entities must
                    // immediately follow flavors (i.e. "Contact Elaine ad" would extract "Elaine" as an entity, but we shouldn't try to parse "ad" as an entity afterwards)
                    if (SearchGrammarHelper.IsEntityReference(words[i]))
                    {
                        lastEntityIndex = i;
                    }
                }

                // only do the extraneous parsing if the final word wasn't stuck to an entity
                if (lastEntityIndex == (words.Count() - 1))
                {
                    LookupResult longestMatch = FindLongestMatch(searchDataset.GrammarMatchIndex, entityExtractionOutput.EntityResolvedQuery);
                    if (longestMatch != null)
                    {
                        string longestMatchingName = longestMatch.MatchingName;
                        var matchedEntities = new List<Tuple<string, LookupResult>>();
                        foreach (Tuple<string, LookupResult> entityMatch in entityExtractionOutput.ResolvedEntities)
                        {
                            var matchCandidate = longestMatch.MatchingEntity as MatchCandidate;
                            bool doesSatisfyRules = GrammarItemMatchRuleHelper.DoesSatisfyRules(entityMatch.Item2.MatchingEntity, matchCandidate.InclusionRules, matchCandidate.ExclusionRules);
                            if (doesSatisfyRules && longestMatchingName.Contains(entityMatch.Item2.MatchingEntity.TypeAsInGrammar))
                            {
                                // Every occurrence of the type is replaced, not just the first,
                                // and each satisfied entity adds a further suggestion that
                                // includes all the entities before it.
                                longestMatchingName = longestMatchingName.Replace(entityMatch.Item2.MatchingEntity.TypeAsInGrammar, entityMatch.Item2.MatchingEntity.Name);
                                matchedEntities.Add(entityMatch);

                                var candidate = new SearchSuggestion(longestMatchingName, longestMatch);
                                foreach (Tuple<string, LookupResult> match in matchedEntities)
                                {
                                    candidate.EntityMatches.Add(match.Item2);
                                }

                                if (!suggestions.Contains(candidate))
                                {
                                    yield return candidate;
                                    suggestions.Add(candidate);
                                }
                            }
                        }
                    }
                }

                // Step 6: if there's "Contact Jim κ" entered, use the last word to find other entity matches of the same class and suggest o/w.
                // If "Contact Jim Smit" was the query, we'd lookup partial query "Smit", and then suggest "Contact Jim Smithson" and "Contact Jim Smith" 
                // if those strings exist in the index.

                // We need to track the already-found, extracted entities to avoid attempting to parse by them (i.e. don't suggest a new "Smithson" for "Contact Jim Smit")
                string entityRemainderPrefix = WordBreaker.Instance.Join(words.Skip(lastEntityIndex + 1));
                // Filters built from entities already extracted restrict new lookups to entities
                // that go with them. The caller's filters are appended so that both sets apply.
                var entityFilters = ConstructFiltersFromExtractedEntities(entityExtractionOutput.ResolvedEntities);
                if (filters != null)
                {
                    entityFilters.AddRange(filters);
                }

                foreach (string entityType in searchDataset.OrderedEntityTypes)
                {
                    // >= because of the indices -- specifically, we don't want the suggested type to be before the last entity type in the ordered list, i.e. don't suggest artists if an album is already there.
                    if (entityExtractionOutput.ResolvedEntities.Any(e => searchDataset.OrderedEntityTypes.IndexOf(e.Item2.MatchingEntity.Type) >= searchDataset.OrderedEntityTypes.IndexOf(entityType)))
                    {
                        continue;
                    }

                    string flavorPath = string.Format(SearchGrammarHelper.FlavorFormatString, entityType.ToLowerInvariant());
                    // The remainder is swapped for the flavor placeholder so the grammar can be
                    // asked which path would take an entity of this type at that position.
                    string entityContextPrefix = entityExtractionOutput.EntityResolvedQuery.ReplaceLastOccurrence(entityRemainderPrefix, flavorPath);
                    LookupResult entityContextLongestMatch = FindLongestMatch(searchDataset.GrammarMatchIndex, entityContextPrefix);
                    if (entityContextLongestMatch == null || !entityContextLongestMatch.MatchingName.Contains(flavorPath))
                    {
                        continue;
                    }

                    string matchingName = entityContextLongestMatch.MatchingName;
                    var matchedEntities = new List<Tuple<string, LookupResult>>();
                    foreach (Tuple<string, LookupResult> matchedEntity in entityExtractionOutput.ResolvedEntities)
                    {
                        if (matchingName.Contains(matchedEntity.Item2.MatchingEntity.TypeAsInGrammar))
                        {
                            matchingName = matchingName.Replace(matchedEntity.Item2.MatchingEntity.TypeAsInGrammar, matchedEntity.Item2.MatchingEntity.Name);
                            matchedEntities.Add(matchedEntity);
                        }
                    }

                    // The placeholder is taken out first, so only other unresolved references
                    // block the suggestion.
                    if (SearchGrammarHelper.HasEntityReferences(matchingName.Replace(flavorPath, string.Empty)))
                    {
                        // If we still have unsolvable references in the grammar (other than expected flavor and new entity),
                        // then don't bother suggesting anything
                        continue;
                    }

                    foreach (LookupResult matchingEntity in searchDataset.GetEntityIndex(entityType).Lookup(entityRemainderPrefix, MatchType.Prefix, entityFilters))
                    {
                        var matchCandidate = entityContextLongestMatch.MatchingEntity as MatchCandidate;
                        bool doesSatisfyRules = GrammarItemMatchRuleHelper.DoesSatisfyRules(matchingEntity.MatchingEntity, matchCandidate.InclusionRules, matchCandidate.ExclusionRules);
                        if (!doesSatisfyRules)
                        {
                            continue;
                        }
                    
                        // Replace swaps every occurrence of the flavor placeholder for the
                        // suggested entity's name.
                        string newPath = matchingName.Replace(flavorPath, matchingEntity.MatchingEntity.Name);
                        var candidate = new SearchSuggestion(newPath, entityContextLongestMatch);
                        candidate.EntityMatches.Add(matchingEntity);
                        foreach (Tuple<string, LookupResult> matchedEntity in matchedEntities)
                        {
                            candidate.EntityMatches.Add(matchedEntity.Item2);
                        }

                        if (suggestions.Contains(candidate))
                        {
                            continue;
                        }

                        yield return candidate;
                        suggestions.Add(candidate);
                    }
                }
            }
        }

        /// <summary>
        /// Performs suggestions for <paramref name="prefix"/> over specified <paramref name="filters"/>.
        /// </summary>
        /// <param name="prefix"> The prefix string</param>
        /// <param name="entityType"> The prefix string</param>
        /// <param name="filters"> One or more filters to narrow down the suggestion to specific entities. </param>
        /// <returns> The suggestion result entities.</returns>
        public IEnumerable<LookupResult> SuggestEntities(string prefix, string entityType, IEnumerable<Filter> filters)
        {
            // Throws NullReferenceException if Initialize has not been called, because
            // entitySuggester is only set there.
            return entitySuggester.SuggestEntities(prefix, entityType, filters);
        }

        /// <summary>
        /// Initializes the <see cref="ISearch"/>, <see cref="ISuggest"/>, and <see cref="IEntitySuggest"/> with the <see cref="ISearchDataset"/> to perform operations on. 
        /// </summary>
        /// <param name="searchDataset">An object which implements <see cref="ISearchDataset"/> and contains the searchable data.</param>
        public void Initialize(ISearchDataset searchDataset)
        {
            // Must be called before Search, Suggest or Normalize, because each of them reads
            // searchDataset.
            this.searchDataset = searchDataset;
            this.entitySuggester = new EntitySuggestionProvider(this.searchDataset);
        }

        /// <summary>
        /// Parses input into <see cref="ISearchableEntity"/> objects
        /// that are used in synchronous search.
        /// </summary>
        /// <param name="normalizedQuery">The normalized, user entered query</param>
        /// <param name="filters">A collection of criteria used to filter the results</param>
        /// <returns>A collection of normalized results with a transformed query</returns>
        private IEnumerable<EntityExtractionOutput> ExtractEntities(string normalizedQuery, IEnumerable<Filter> filters)
        {
            string queryWithoutEntities = normalizedQuery;
            var resolvedEntities = new List<Tuple<string, LookupResult>>();
            IList<string> queryWordBroken = WordBreaker.Instance.Break(normalizedQuery);

            // First pass through to see if we can parse the entire query based on search filters returned from client
            foreach (string entityType in this.searchDataset.OrderedEntityTypes)
            {
                ISearchIndex entityIndex = this.searchDataset.GetEntityIndex(entityType);
                var entityFilters = ConstructFiltersFromExtractedEntities(resolvedEntities);
                if (filters != null)
                {
                    entityFilters.AddRange(filters);
                }

                // Unigrams
                for (int i = 0; i < queryWordBroken.Count(); i++)
                {
                    var match = FindLongestMatchingEntity(entityIndex, queryWordBroken, i, entityFilters);
                    if (match.Item1 != null)
                    {
                        LookupResult result = match.Item1;
                        string entityClassFlavor = string.Format(SearchGrammarHelper.FlavorFormatString, entityType.ToLowerInvariant());
                        queryWithoutEntities = queryWithoutEntities.ReplaceFirstOccurrence(result.MatchingName, entityClassFlavor);
                        resolvedEntities.Add(new Tuple<string, LookupResult>(entityType, result));
                        
                        // Since we parse largest entity matches, we need to skip the words used so we don't have issues with
                        // entities like Barack Obama, because we shouldn't also parse Barack Obama as a Song Name
                        i += (match.Item2 - 1);
                    }
                }
            }

            // The first output combines every entity found across all types, each later type
            // filtered by the ids already resolved. Suggest reads only this first output, so it is
            // yielded before the second pass runs.
            yield return new EntityExtractionOutput(queryWithoutEntities, resolvedEntities);

            // Second pass: every single entity found in the query produces its own translated query
            foreach (string entityType in this.searchDataset.OrderedEntityTypes)
            {
                ISearchIndex entityIndex = this.searchDataset.GetEntityIndex(entityType);
                for (int i = 0; i < queryWordBroken.Count(); i++)
                {
                    // Unlike the first pass, only the caller's filters apply here, so an entity
                    // that was filtered out in the first pass can still show up on its own.
                    var match = FindLongestMatchingEntity(entityIndex, queryWordBroken, i, filters);
                    if (match.Item1 != null)
                    {
                        LookupResult result = match.Item1;
                        string entityClassFlavor = string.Format(SearchGrammarHelper.FlavorFormatString, entityType.ToLowerInvariant());
                        // Each second-pass output starts again from the original query, so it
                        // carries exactly one resolved entity; it is not built on top of the first
                        // pass.
                        queryWithoutEntities = normalizedQuery.ReplaceFirstOccurrence(result.MatchingName, entityClassFlavor);
                        resolvedEntities = new List<Tuple<string, LookupResult>>();
                        resolvedEntities.Add(new Tuple<string, LookupResult>(entityType, result));
                        yield return new EntityExtractionOutput(queryWithoutEntities, resolvedEntities);
                    }
                }
            }
        }

        /// <summary>
        /// Builds entity filter for matching with potential overlapping entity. 
        /// Ex) "of a Ab" might have Artist and Song as options to parse and we 
        /// don't want Ab to match for Song.
        /// </summary>
        /// <param name="resolvedEntities">The set of found and resolved entities.</param>
        /// <returns>A list of built filters</returns>
        private List<Filter> ConstructFiltersFromExtractedEntities(List<Tuple<string, LookupResult>> resolvedEntities)
        {
            var filters = new List<Filter>();
            foreach (var entity in resolvedEntities)
            {
                var filter = new Filter()
                {
                    Key = entity.Item1,
                    Type = FilterType.Equals,
                    Value = entity.Item2.MatchingEntity.Id
                };

                filters.Add(filter);
            }

            return filters;
        }

        /// <summary>
        /// Attempts to find an exact match for the entities returned from extraction.
        /// </summary>
        /// <param name="entityExtractionOutput">The output of entity extraction.</param>
        /// <returns>The matching entry, or null if no entry is found.</returns>
        private LookupResult FindGrammarMatch(EntityExtractionOutput entityExtractionOutput)
        {
            string mergedPath = entityExtractionOutput.EntityResolvedQuery;
            for (int i = 0; i < entityExtractionOutput.ResolvedEntities.Count(); i++)
            {
                // Each step removes the type of the entity before this one from the path and tries
                // again, so the first lookup uses the path with every entity type in it. The path
                // is never tried after the last entity has been removed.
                if (i > 0)
                {
                    // When looking for exact matches, the order of entities really shouldn't matter because they'll all match
                    // at some point. Since the algorithm is optimized to find the longest first, not finding the largest 
                    // leads to a subsequent entities that should be matched to be dropped in order to find an exact query to match.
                    // Take "of an ar" for example. "ar" would match artists and songs. Artist will come first and occur
                    // because it's a lower index in the indexer attribute. Then we get "of an a" as the longest match because "ar"
                    // disappears from the query. Technically, we lose 4 things...we don't know that qwe have "of an X" where X can be
                    // and artist OR a song originally.
                    var entity = entityExtractionOutput.ResolvedEntities[i - 1];
                    mergedPath = WordBreaker.Instance.RemoveWord(mergedPath, entity.Item2.MatchingEntity.TypeAsInGrammar);
                }

                // The first exact grammar hit wins; later entities are not considered.
                LookupResult exactEntityMatch = this.searchDataset.GrammarMatchIndex.Lookup(mergedPath, MatchType.Exact).FirstOrDefault();
                if (exactEntityMatch != null)
                {
                    return exactEntityMatch;
                }
            }

            return null;
        }

        /// <summary>
        /// Attempts to get the longest match within the index for the given query
        /// </summary>
        /// <param name="searchIndex">The search index in which to look for the longest match.</param>
        /// <param name="query">The query used for matching.</param>
        /// <returns>Null if not found...otherwise a valid LookupResult</returns>
        private LookupResult FindLongestMatch(ISearchIndex searchIndex, string query)
        {
            IList<string> pathWords = WordBreaker.Instance.Break(query);
            LookupResult longestMatchResult = null;
            int longestMatchSize = 0;
            for (int i = 0; i < pathWords.Count(); i++)
            {
                // Attempting to match a full grammar item that contains potential ids using the query any index. 
                Tuple<LookupResult, int> matches = FindLongestMatchingEntity(searchIndex, pathWords, i, null);
                // ">=" lets a later start position replace an earlier one of equal size. A start
                // position with no match reports size 0 and resets the result to null unless a
                // real match is longer, so the last position can clear an earlier hit.
                if (matches.Item2 >= longestMatchSize)
                {
                    longestMatchResult = matches.Item1;
                    longestMatchSize = matches.Item2;
                }
            }

            return longestMatchResult;
        }

        /// <summary>
        /// Attempts to find the longest match given a distinct entity index and a starting point 
        /// in a word split query
        /// </summary>
        /// <param name="entityIndex">The distinct entity index in which to find a longest match.</param>
        /// <param name="words">The word broken query.</param>
        /// <param name="startIndex">The index in which you want to start looking for the longest match.</param>
        /// <param name="filters">Any filters you may want to use while building the longest match.</param>
        /// <returns>Null if not found...otherwise a valid LookupResult</returns>
        private Tuple<LookupResult, int> FindLongestMatchingEntity(ISearchIndex entityIndex, IList<string> words, int startIndex, IEnumerable<Filter> filters)
        {
            // The bound uses "<", so startIndex equal to words.Count() gets past this check; the
            // callers shown only pass indexes below the count.
            if (entityIndex == null || words == null || words.Count() < startIndex || startIndex < 0)
            {
                return new Tuple<LookupResult, int>(null, 0);
            }

            if (filters == null)
            {
                filters = new Filter[] { };
            }

            string query = words[startIndex];
            int lengthOfChangeFromTopEntity = 1;
            LookupResult longestMatchResult = null;
            int longestMatchSize = 0;
            // Keeps growing the phrase one word at a time while anything in the index still starts
            // with it. The last exact match found wins, so the longest exact phrase is returned
            // together with its word count.
            while (entityIndex.Lookup(query, MatchType.Prefix, filters).Any())
            {
                LookupResult exactMatch = entityIndex.Lookup(query, MatchType.Exact, filters).FirstOrDefault();

                // We have this additional check here because the min token would be "Ar". We'll get back
                // artist world and artist world domain as matching values. The problem is that the exact
                // match results only show up after "Ar". Which makes sense, but makes for opposite behavior
                // on the autocomplete side...where we never get " " back for matching "Ar" because the exact
                // match exists, no more clean prefixes on the input until you lose the final character.
                foreach (LookupResult candidate in entityIndex.Lookup(query, MatchType.Exact, filters))
                {
                    // Prefers the candidate whose matching name is the normalized form of its own
                    // entity name over any other exact hit on the same phrase.
                    if (candidate.MatchingName.Equals(this.Normalize(candidate.MatchingEntity.Name)))
                    {
                        exactMatch = candidate;
                        break;
                    }
                }

                if (exactMatch != null)
                {
                    longestMatchResult = exactMatch;
                    longestMatchSize = lengthOfChangeFromTopEntity;
                }

                // We have to test to make sure that adding another iteration doesn't make us go out of bounds.
                if (startIndex + lengthOfChangeFromTopEntity >= words.Count())
                {
                    break;
                }

                // We have to continue on appending the words in order to get a more accurate longest match.
                // Without this, we passed in "Ar" and it would return the world Ar as the longest match.
                query = WordBreaker.Instance.AppendWord(query, words[startIndex + lengthOfChangeFromTopEntity]);
                lengthOfChangeFromTopEntity++;
            }

            return new Tuple<LookupResult, int>(longestMatchResult, longestMatchSize);
        }

        /// <summary>
        /// Performs operations on input to aide in better user searchability. This includes finding
        /// potential stop words to remove if found in the ini, performing search token transformation,
        /// and handling URL healthiness.
        /// </summary>
        /// <param name="query">The unformatted input to normalize</param>
        /// <returns>A normalized string</returns>
        public string Normalize(string query)
        {
            string normalizedQuery = WordBreaker.Instance.Normalize(query);
            // Tokens are removed only if the grammar defines at least one.
            if (this.searchDataset.Grammar.InconsequentialTokens != null && this.searchDataset.Grammar.InconsequentialTokens.Count() > 0)
            {
                normalizedQuery = WordBreaker.Instance.RemoveWord(normalizedQuery, this.searchDataset.Grammar.InconsequentialTokens);
            }

            return normalizedQuery;
        }
    }
}
