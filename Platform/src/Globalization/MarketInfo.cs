namespace Platform.Globalization
{
    using System;

    /// <summary>
    /// Represents a market instance.
    /// </summary>
    public sealed class MarketInfo
    {
        /// <summary>
        /// A MarketInfo instance representing an unknown market.
        /// This is a lazily instantiated singleton on first access.
        /// </summary>
        private static Lazy<MarketInfo> defaultMarketLazy = new Lazy<MarketInfo>(() =>
        {
            // Both components are null, so ValueAsString on this instance always yields "row" and
            // it compares equal to any other market lacking a region.
            return new MarketInfo(null, null);
        });

        /// <summary>
        /// Gets the language component of the market.
        /// </summary>
        public Language Language { get; private set; }

        /// <summary>
        /// Gets the region component of the market.
        /// </summary>
        public GeographicRegion GeographicRegion { get; private set; }

        /// <summary>
        /// Gets a default MarketInfo instance.
        /// </summary>
        public static MarketInfo DefaultMarket
        {
            get
            {
                return defaultMarketLazy.Value;
            }
        }

        /// <summary>
        /// Initializes a new instance of the MarketInfo class.
        /// </summary>
        /// <param name="language">The language component of the market</param>
        /// <param name="region">The region component of the market</param>
        public MarketInfo(Language language, GeographicRegion region)
        {
            this.Language = language;
            this.GeographicRegion = region;
        }

        /// <summary>
        /// Parses a format language-tag string into the equivalent MarketInfo instance.
        /// </summary>
        /// <param name="marketString">The format language-tag string</param>
        /// <returns>MarketInfo instance parsed from the format language-tag string</returns>
        /// <remarks>In the event this expression somehow fails, a default market instance is always returned.</remarks>
        public static MarketInfo Parse(string marketString)
        {
            // Null, empty or whitespace input falls through to DefaultMarket rather than throwing.
            if (false == string.IsNullOrWhiteSpace(marketString))
            {
                // The region is taken after the last hyphen, so "ca-ES-Valencia" yields "VALENCIA"
                // and is rejected by the length check below, giving DefaultMarket.
                var regionSeparatorIndex = marketString.LastIndexOf('-');
                if (regionSeparatorIndex >= 0)
                {
                    string regionCode = marketString.Substring(regionSeparatorIndex + 1).ToUpperInvariant();
                    // Only a two-character final subtag counts as a region; "en" alone or
                    // "sr-Latn" returns DefaultMarket.
                    if (2 == regionCode.Length)
                    {
                        // The whole string, region included, becomes the language tag;
                        // ValueAsString later trims it back to its primary part.
                        var language = new Language(marketString);
                        var region = new GeographicRegion(regionCode);
                        return new MarketInfo(language, region);
                    }
                }
            }

            return MarketInfo.DefaultMarket;
        }

        /// <summary>
        /// Generates a formatted language-tag string from this MarketInfo object.
        /// </summary>
        /// <returns>A language-tag string representing this market</returns>
        public string ValueAsString
        {
            get
            {
                // A region-less market is treated like the default one, so every such instance
                // formats as "row" and hashes and compares equal to DefaultMarket.
                if (this == MarketInfo.DefaultMarket || null == this.GeographicRegion)
                {
                    return "row";
                }

                string language = string.Empty;

                if (null != this.Language)
                {
                    // LanguageTag is compared before any trimming, so the Valencia check sees the
                    // full tag.
                    language = this.Language.LanguageTag;
                    // There's a special case of ca-ES-Valencia-ES, which we want to keep. Ordinarily, transforming to
                    // the primary language code would give us ca-ES, so we need to specifically account for
                    // this market.
                    if (language.Equals("ca-ES-Valencia", StringComparison.OrdinalIgnoreCase) && this.GeographicRegion.CodeTwoLetter.Equals("ES"))
                    {
                        return "ca-ES-Valencia";
                    }

                    // From here on the tag is upper-case, so the literal comparisons below must
                    // use upper-case values.
                    language = GetPrimaryLanguageTag(language);
                    // For some languages the script suffix is dropped
                    // (e.g. zh-Hant-TW becomes ZH-TW).
                    if (language.StartsWith("ZH", StringComparison.OrdinalIgnoreCase) ||
                        language == "EN" ||
                        language == "PT" ||
                        language == "BN")
                    {
                        // "ZH-HANT" keeps only "ZH", so zh-Hant with region TW formats as "ZH-TW";
                        // a tag with no hyphen is left as it is.
                        int first = language.IndexOf('-');
                        if (first > 1)
                        {
                            language = language.Substring(0, first);
                        }
                    }
                    else if (language == "PA" && language != "PA-ARAB")
                    {
                        language = "PA";
                    }
                    else if (language == "BS")
                    {
                        language = "BS-LATN";
                    }
                    else if (language == "QUZ-LATN")
                    {
                        language = "QUZ";
                    }
                    else if (language == "WO-LATN")
                    {
                        language = "WO";
                    }
                    else if (language == "QUC-LATN")
                    {
                        language = "QUT-LATN";
                    }
                }

                // Region codes are appended as they are stored; Parse upper-cases them, but
                // directly constructed markets may not.
                return language + "-" + this.GeographicRegion.CodeTwoLetter;
            }
        }

        /// <summary>
        /// Given a BCP 47 language tag, retrieves the primary language tag component.
        /// </summary>
        /// <param name="languageTag">BCP 47 language tag</param>
        /// <returns>Primary language tag component</returns>
        /// <remarks>
        /// BCP 47 language tags are made up of one or more subtags. This method retrieves the first subtag, 
        /// followed by the second subtag when that one is a four-letter script code. 
        /// The result is upper-cased.
        /// </remarks>
        private static string GetPrimaryLanguageTag(string languageTag)
        {
            // Worked example: "zh-Hant-TW" has its hyphens at 2 and 7, a gap of 5, so "ZH-HANT" is
            // kept; "en-US-x" gives "EN".
            int index = languageTag.IndexOf('-');
            if (index > 0)
            {
                int endOfTagIndex = languageTag.IndexOf('-', index + 1);
                endOfTagIndex = endOfTagIndex < 0 ? languageTag.Length : endOfTagIndex;
                // A gap of 5 means a four-letter second subtag, which is kept as a script.
                if ((endOfTagIndex - index) == 5)
                {
                    languageTag = languageTag.Substring(0, endOfTagIndex);
                }
                else
                {
                    languageTag = languageTag.Substring(0, index);
                }
            }

            return languageTag.ToUpperInvariant();
        }

        /// <summary>
        /// Determines whether the specified market is the default market instance.
        /// </summary>
        /// <param name="marketInfo">The market instance to test with the default market instance.</param>
        /// <returns>true if given market equals the default market; false otherwise.</returns>
        public static bool IsDefaultMarket(MarketInfo marketInfo)
        {
            // Equality compares ValueAsString, so any market formatting as "row" counts as
            // default, not just the singleton instance; a null argument throws.
            return marketInfo.Equals(MarketInfo.DefaultMarket);
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>Hash code instance for this instance</returns>
        public override int GetHashCode()
        {
            // The hash comes from ValueAsString so that it matches Equals; markets that format
            // alike share a hash.
            return this.ValueAsString.GetHashCode();
        }

        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <param name="obj">The object instance to use in equality comparison with this instance</param>
        /// <returns>true if the object instances are equal (their ValueAsString properties are equal), false if not</returns>
        public override bool Equals(object obj)
        {
            var other = obj as MarketInfo;
            if (null == other)
            {
                // Any non-MarketInfo argument, null included, falls back to reference equality and
                // so returns false.
                return base.Equals(obj);
            }

            return other.ValueAsString == this.ValueAsString;
        }
    }
}
