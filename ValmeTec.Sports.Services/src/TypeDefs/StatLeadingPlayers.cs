/*
 * Describes one stat category's leading players, with text for category, title, unit and type;
 * Players alone starts null rather than empty, so callers must assign or null-check it before
 * enumerating.
 */
using System.Collections.Generic;

namespace ValmeTec.Sports.Services.TypeDefs
{
    public sealed class StatLeadingPlayers
    {
        public StatLeadingPlayers()
        {
            StatCategory = string.Empty;
            StatTitle = string.Empty;
            StatUnit = string.Empty;
            Players = null;
            StatType = string.Empty;
        }
        public string StatCategory { get; set; }
        public string StatTitle { get; set; }
        public string StatUnit { get; set; }
        public IList<object> Players { get; set; }
        public string StatType { get; set; }
    }
}
