using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Microsoft.SpeechService.Client.AppSearch
{
    /// <summary>
    /// One named group of key/value responses; the ID is a name such as "appLc".
    /// </summary>
    [DataContract]
    public sealed class AppSearchGrammarFlavor
    {
        [DataMember]
        public string ID { get; set; }

        [DataMember]
        public IList<AppSearchResponse> Data { get; set; }
    }

    /// <summary>
    /// One grammar entry with its search key, alternative phrasings, and market inclusion and
    /// exclusion rules.
    /// </summary>
    [DataContract]
    public sealed class AppSearchGrammarItem
    {
        /// <summary>
        /// This is the key on which to perform an internal search.
        /// </summary>
        [DataMember]
        internal string Key { get; set; }
        /// <summary>
        /// These are alternatives to key - refine internal search.
        /// </summary>
        [DataMember]
        internal List<string> Alts { get; set; }
        /// <summary>
        /// These are the filters by which to do filtering.
        /// Only flavor listed is supported - "Market".
        /// </summary>
        [DataMember]
        internal List<GrammarItemMatchRule> InclusionRules { get; set; }
        /// <summary>
        /// These are the filters by which to do filtering.
        /// Only flavor listed is supported - "Market".
        /// </summary>
        [DataMember]
        internal List<GrammarItemMatchRule> ExclusionRules { get; set; }
    }

    [DataContract]
    public sealed class AppSearchGrammarResponse
    {
        /// <summary>
        /// Data structure specifying all entities and intents:
        /// { Flavors: [ { ID: "appLc" }, { ID: "prodBn" }, { ID: "sidLc" } ] }
        /// </summary>
        [DataMember]
        public IList<AppSearchGrammarFlavor> Flavors { get; set; }

        /// <summary>
        /// The list of items to compile into the grammar.
        /// { Items: [ { Key: "foo" }, {Key: "bar", Alts: ["baz"] } ] }
        /// </summary>
        [DataMember]
        public IList<AppSearchGrammarItem> GrammarData { get; set; }

        /// <summary>
        /// Token list sent with the grammar data.
        /// </summary>
        [DataMember]
        public IList<string> InconsequentialTokens { get; set; }


        [DataMember]
        public bool PermuteAlts { get; set; }


        /// <summary>
        /// Word-count limit sent with the grammar data.
        /// </summary>
        [DataMember]
        public int MaxWordsToPermute { get; set; }
    }

    [DataContract]
    public sealed class AppSearchResponse
    {
        /// <summary>
        /// Simple structure to support key/value pairs.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="responseValue">The value associated with the key.</param>
        public AppSearchResponse(string key, string responseValue)
        {
            Key = key;
            Value = responseValue;
        }

        /// <summary>
        /// The key.
        /// </summary>
        [DataMember]
        public string Key { get; set; }

        /// <summary>
        /// The value associated with the key.
        /// </summary>
        [DataMember]
        public string Value { get; set; }
    }
}
