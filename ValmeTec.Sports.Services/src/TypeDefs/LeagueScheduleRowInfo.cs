/*
 * One schedule-table row as a list of cell entries, created empty so entries can be added without
 * a null check.
 */
using System.Collections.Generic;

namespace ValmeTec.Sports.Services.TypeDefs
{
    public sealed class LeagueScheduleRowInfo
    {
        public LeagueScheduleRowInfo()
        {
            EntryList = new List<LeagueScheduleTableEntry>();
        }

        public IList<LeagueScheduleTableEntry> EntryList { get; set; }
    }
}
