using System.Threading;
namespace Platform.DataServices            
{
    /// <summary>
    /// Pairs one cancellation source with a group-subgroup key so that every prefetch task sharing
    /// the key can be cancelled together.
    /// </summary>
    internal class CancellationTokenTracker
    {
        /// <summary>
        /// Default token prefetch string which is the key for all
        /// the prefetch tasks which do not have a token prefetch string.
        /// </summary>
        public static string DefaultTokenPrefetch = "DEF_TOK_GRP:DEF_TOK_SUBGRP";

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="tokenString">Group - subgroup token string.</param>
        public CancellationTokenTracker(string tokenString)
        {
            // The source is created once per tracker and never replaced, so cancelling it affects
            // every task that took its token.
            this.Source = new CancellationTokenSource();
            this.TokenString = tokenString;
        }

        public CancellationTokenSource Source { get; private set; }

        /// <summary>
        /// Number of tasks using this source; it is only stored here and callers set and read it.
        /// </summary>
        public int Count { get; set; }

        /// <summary>
        /// Represents the token string which is collective string representing group - subgroup strings.
        /// </summary>
        public string TokenString { get; private set; }
    }
}
