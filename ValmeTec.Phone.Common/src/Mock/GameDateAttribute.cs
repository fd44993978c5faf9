namespace ValmeTec.Phone.Common.Mock
{
    using System;
    using System.Globalization;

    /// <summary>
    /// Specifies that this property should be a randomly selected
    /// date of a schedule game.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public sealed class GameDateAttribute : Attribute, IMockableAttribute
    {
        /// <summary>
        /// Random instance to generate random result.
        /// </summary>
        private static Random random = new Random();

        /// <summary>
        /// Array of dates to be generated.
        /// </summary>
        /// <value>The dates.</value>
        private static DateTime[] dates =
                    {
                        new DateTime(2013, 05, 11, 23, 23, 23),
                        new DateTime(2013, 05, 10, 22, 22, 22),
                        new DateTime(2013, 05, 11, 21, 21, 21),
                        new DateTime(2013, 05, 10, 23, 23, 23),
                        new DateTime(2013, 05, 10, 20, 20, 20),
                        new DateTime(2013, 05, 10, 19, 19, 19),
                        new DateTime(2013, 05, 11, 18, 18, 18),
                        new DateTime(2013, 05, 11, 16, 16, 16)
                    };

        /// <summary>
        /// Gets or sets the game date format.
        /// </summary>
        /// <value>The game date format.</value>
        public GameDateFormat GameDateFormat { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="GameDateAttribute" /> class.
        /// </summary>
        public GameDateAttribute()
        {
            // The parameterless constructor defaults to the month-abbreviation format, e.g. "May
            // 11" under an English culture.
            this.GameDateFormat = GameDateFormat.MonthAbbrFormat;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GameDateAttribute" /> class with given GameDateFormat.
        /// </summary>
        /// <param name="format">Given GameDateFormat enum.</param>
        public GameDateAttribute(GameDateFormat format)
        {
            this.GameDateFormat = format;
        }

        /// <summary>
        /// A shared mocking generator that produces a game date.
        /// </summary>
        /// <returns>The generator.</returns>
        public Func<object> GetGenerator()
        {
            switch (this.GameDateFormat)
            {
                case GameDateFormat.MonthAbbrFormat:
                    // The index comes from TeamID.randomTeam and must be 0 to 7 for this 8-entry
                    // array. The same index feeds GameOutcomeAttribute, so a date and an outcome
                    // can line up.
                    return () => dates[TeamID.randomTeam].ToString("MMM d", CultureInfo.CurrentCulture);
                case GameDateFormat.ShortDateFormat:
                    // This returns a method group bound to a date picked once, when GetGenerator
                    // runs. Every call of this generator yields that same date, unlike the lambda
                    // cases, which pick a date on each call.
                    return dates[random.Next(dates.Length - 1)].ToShortDateString;
                case GameDateFormat.LongDateFormat:
                    return dates[random.Next(dates.Length - 1)].ToLongDateString;
                case GameDateFormat.FullDateFormat:
                    return () => dates[random.Next(dates.Length - 1)].ToString("f", CultureInfo.CurrentCulture);
                case GameDateFormat.ShortTimeFormat:
                    return () => dates[random.Next(dates.Length - 1)].ToString("t", CultureInfo.CurrentCulture);
                default:
                    // An undefined GameDateFormat value gives a null generator, which callers must
                    // handle.
                    return null;
            }
        }
    }
}
