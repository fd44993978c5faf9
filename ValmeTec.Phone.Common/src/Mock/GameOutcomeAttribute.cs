namespace ValmeTec.Phone.Common.Mock
{
    using System;

    /// <summary>
    /// Specifies that this property should be a randomly selected
    /// outcome of a schedule game.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public sealed class GameOutcomeAttribute : Attribute, IMockableAttribute
    {
        /// <summary>
        /// Array of outcomes to be generated.
        /// </summary>
        /// <value>The outcomes.</value>
        private static string[] outcomes =
        {
            "L",
            "L",
            "W",
            "W",
            "W",
            "L",
            "L",
            "W"
        };

        /// <summary>
        /// A shared mocking generator that produces either "W" or "L".
        /// </summary>
        /// <value>The generator.</value>
        public Func<object> GetGenerator()
        {
            // The index must be 0 to 7 for this 8-entry array. Sharing TeamID.randomTeam with
            // GameDateAttribute pairs each outcome with the date at the same position.
            return () => outcomes[TeamID.randomTeam];
        }
    }
}
