/*
 * Builds a sorted list of normalized keys that point back into an entity list, then answers prefix
 * or exact text queries with a binary search over it. Initialize passes each entity's name and
 * alternate names through Add, which normalizes each key with the shared word breaker. Unless
 * punctuation stripping is turned off, Add also stores variants without punctuation, without
 * hyphens and, when the user language is English, without diacritics. Lookup finds the first
 * candidate position, walks forward while keys still match, applies the filters, and yields each
 * entity at most once. A separate map gives direct lookup by entity id.
 */
namespace Microsoft.SpeechService.Client.AppSearch
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Platform.Globalization;

    public sealed class SearchIndex : ISearchIndex
    {
        private IList<ISearchableEntity> entities;
        /// <summary>
        /// Entries hold keys and entity positions; after Initialize they are sorted with
        /// IndexEntryComparer, and Lookup depends on that order.
        /// </summary>
        private List<IndexEntry> index;
        /// <summary>
        /// Maps an id to a position in entities; the first entity with a given id wins, and null or
        /// empty ids are left out.
        /// </summary>
        private Dictionary<string, int> idToEntityMap;

        /// <summary>
        /// Computed on first read and kept in static fields for all instances: "en-US" splits to
        /// "en" and gives true, while "fr-FR" gives "fr" and false.
        /// </summary>
        public static bool ShouldStripDiacritics
        {
            get
            {
                if (string.IsNullOrEmpty(userLanguage))
                {
                    userLanguage = Marketization.GetQualifiedLanguageString();

                    string[] langComponents = userLanguage.Split('-');
                    if (langComponents.Count() > 0)
                    {
                        userLanguage = langComponents[0];
                        shouldStripDiacritics = "en".Equals(userLanguage.ToLowerInvariant());
                    }
                }

                return shouldStripDiacritics;
            }
        }

        /// <summary>
        /// When false, Add stores only the normalized key, with no punctuation, diacritic or hyphen
        /// variants.
        /// </summary>
        private bool stripPunctuation = true;

        public SearchIndex(IList<ISearchableEntity> entities)
        {
            this.Initialize(entities);
        }

        public SearchIndex(IList<ISearchableEntity> entities, bool stripPunctuation)
        {
            // Must be set before Initialize, because Add reads it while building keys.
            this.stripPunctuation = stripPunctuation;
            this.Initialize(entities);
        }

        /// <summary>
        /// Replaces any earlier state. Entry positions refer to the caller's list as stored here,
        /// so reordering that list later would make them point at other entities.
        /// </summary>
        public void Initialize(IList<ISearchableEntity> entities)
        {
            this.entities = entities;
            // The entity count is only a starting capacity, since names, alternate names and
            // variants can add several entries per entity; TrimExcess shrinks the list once
            // building ends.
            this.index = new List<IndexEntry>(entities.Count());
            this.idToEntityMap = new Dictionary<string, int>();

            for (int entityIndex = 0; entityIndex < this.entities.Count(); entityIndex++)
            {
                var entity = this.entities[entityIndex];

                string key = entity.Name;
                this.Add(key, entityIndex);

                if (!string.IsNullOrEmpty(this.entities[entityIndex].Id) && !this.idToEntityMap.ContainsKey(this.entities[entityIndex].Id))
                {
                    this.idToEntityMap.Add(this.entities[entityIndex].Id, entityIndex);
                }

                // Alternate names get the same normalization and variants as the name, and all of
                // them point to the same position.
                foreach (var altEntityName in entity.AltNames)
                {
                    this.Add(altEntityName, entityIndex);
                }
            }

            // The binary search in Lookup is only valid on a list sorted with the same comparer.
            this.index.Sort(new IndexEntryComparer());
            this.index.TrimExcess();
        }

        public IEnumerable<LookupResult> Lookup(string query, MatchType matchType)
        {
            return Lookup(query, matchType, null);
        }

        /// <summary>
        /// As an iterator, this runs only when enumerated. The query is compared as given, while
        /// keys were lowercased and space-normalized, so "Northlake" would not match the key
        /// "northlake mall".
        /// </summary>
        public IEnumerable<LookupResult> Lookup(string query, MatchType matchType, IEnumerable<Filter> filters)
        {
            if (query == null)
            {
                yield break;
            }

            HashSet<int> entityMatches = new HashSet<int>();
            IndexEntryComparer comparer = new IndexEntryComparer();

            IndexEntry key = IndexEntryFactory.Create(query);
            int indexOfFirstMatch = index.BinarySearch(key, comparer);
            if (indexOfFirstMatch < 0)
            {
                // A miss returns the complement of the insertion point: -4 becomes 3, the first
                // entry that sorts after the key.
                indexOfFirstMatch = ~indexOfFirstMatch;
            }
            else
            {
                // BinarySearch may land on any of several equal entries, so this steps back to the
                // first of them.
                while (indexOfFirstMatch - 1 >= 0 && comparer.Compare(index[indexOfFirstMatch - 1], key) == 0)
                {
                    indexOfFirstMatch--;
                }
            }

            int i = indexOfFirstMatch;
            IndexEntry result;
            // The scan ends at the first entry that fails DoesMatch, so only matches lying
            // together after the starting position are returned.
            while (i < index.Count() && DoesMatch(index[i].Key, query, matchType))
            {
                result = index[i];
                i++;

                Func<Filter, bool> doesSatisfyFilter = null;
                ISearchableEntity entity = entities[result.ValueIndex];

                // Every filter must hold; an empty filter list accepts every entity, and a null
                // list skips filtering.
                if (filters != null && !filters.All(doesSatisfyFilter ?? (doesSatisfyFilter = filter => entity.DoesSatisfy(filter))))
                {
                    continue;
                }

                // One entity can match under several keys, such as "1800-my-flowers" and "1800 my
                // flowers" for the prefix "1800"; only the first of these is reported.
                if (entityMatches.Contains(result.ValueIndex))
                {
                    continue;
                }

                entityMatches.Add(result.ValueIndex);

                // The key in the result is the one that matched, which may be a variant rather
                // than the entity's Name.
                LookupResult entityLookupResult = new LookupResult(result.Key, entity);
                yield return entityLookupResult;
            }
        }

        /// <summary>
        /// Returns null for a null, empty or unknown id.
        /// </summary>
        public ISearchableEntity Lookup(string id)
        {
            if (!string.IsNullOrEmpty(id) && this.idToEntityMap.ContainsKey(id))
            {
                return this.entities[this.idToEntityMap[id]];
            }

            return null;
        }

        /// <summary>
        /// Exact uses ordinal string equality, Prefix uses the culture-sensitive StartsWith, and
        /// any other value matches nothing.
        /// </summary>
        private bool DoesMatch(string indexEntry, string query, MatchType matchType)
        {
            switch (matchType)
            {
                case MatchType.Exact:
                    return indexEntry.Equals(query);

                case MatchType.Prefix:
                    // An empty query is a prefix of every key.
                    return indexEntry.StartsWith(query);

                default:
                    return false;
            }
        }

        /// <summary>
        /// Each variant is derived from the normalized key on its own, so a key with both hyphens
        /// and accents gets one variant for each but none with both removed.
        /// </summary>
        private void Add(string key, int entityIndex)
        {
            // Lowercases, splits on spaces, drops empty words and rejoins with single spaces: "
            // Northlake   Mall " becomes "northlake mall".
            string normalizedKey = WordBreaker.Instance.Normalize(key);
            this.index.Add(IndexEntryFactory.Create(normalizedKey, entityIndex));

            if (this.stripPunctuation)
            {
                // Remove puctuation from key in the case of Tel:1800-My-Flowers to find Tel:1800MyFlowers
                string keyWithoutPunct = normalizedKey.StripPunctuation();
                // A variant equal to the normalized key is skipped, so no identical entry is added
                // twice for the same key.
                if (!normalizedKey.Equals(keyWithoutPunct))
                {
                    this.index.Add(IndexEntryFactory.Create(keyWithoutPunct, entityIndex));
                }

                // Diacritics are removed only when punctuation stripping is on and the user
                // language is English.
                if (SearchIndex.ShouldStripDiacritics)
                {
                    // Remove accents from key in the case of Disney Caff (with accent on e) to find Disney Caff (without accent)
                    string keyWithoutAccents = normalizedKey.StripDiacritics();
                    if (!normalizedKey.Equals(keyWithoutAccents))
                    {
                        this.index.Add(IndexEntryFactory.Create(keyWithoutAccents, entityIndex));
                    }
                }

                // Remove hypens from key in the case of Tel:1800-my-flowers to find tel:1800 my flowers
                string keyWithoutHyphens = normalizedKey.Replace('-', ' ');
                if (!normalizedKey.Equals(keyWithoutHyphens))
                {
                    this.index.Add(IndexEntryFactory.Create(keyWithoutHyphens, entityIndex));
                }
            }
        }

        private static bool shouldStripDiacritics = false;
        /// <summary>
        /// An empty value means the language has not been read yet; once read, it holds only the
        /// part before the first hyphen.
        /// </summary>
        private static string userLanguage = string.Empty;
    }
}
