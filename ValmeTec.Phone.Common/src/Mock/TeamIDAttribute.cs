namespace ValmeTec.Phone.Common.Mock
{
    using System;
    using System.Globalization;

    /// <summary>
    /// Specifies that this property should generate a team id number.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public sealed class TeamIdAttribute : Attribute, IMockableAttribute
    {
        /// <summary>
        /// Array of team ids to be generated.
        /// </summary>
        /// <value>The team id.</value>
        private static int[] teamId =
                    {
                        // NBA team id.
                        25,
                        24,
                        29,
                        9,
                        14,
                        4,
                        11,
                        18,
                    };

        /// <summary>
        /// Which team id to use.
        /// </summary>
        /// <value>The index of selects the team id.</value>
        public static int selectedTeamId = 0;

        /// <summary>
        /// Initializes a new instance of the <see cref="TeamIdAttribute" /> class.
        /// </summary>
        public TeamIdAttribute()
        {
            this.LeagueType = "nba";
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TeamIdAttribute" /> class with specified league type.
        /// </summary>
        /// <param name="leagueType">Given league type.</param>
        public TeamIdAttribute(string leagueType)
        {
            LeagueType = leagueType;
        }

        /// <summary>
        /// Gets or sets the league type.
        /// </summary>
        public string LeagueType { get; set; }

        /// <summary>
        /// A shared mocking generator that produces a team id.
        /// </summary>
        /// <returns>The generator.</returns>
        public Func<object> GetGenerator()
        {
            // selectedTeamId is public and static, so every TeamId property shares one position.
            // The modulus matches the 8 ids: the 9th call wraps to index 0 and yields "25".
            // Invariant culture keeps the digits free of culture formatting.
            return () => teamId[selectedTeamId++ % 8].ToString(CultureInfo.InvariantCulture);
        }
    }
}
