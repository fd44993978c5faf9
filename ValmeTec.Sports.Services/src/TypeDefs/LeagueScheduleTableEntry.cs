/*
 * Describes one schedule-table cell by kind, text and image source; the parameterless constructor
 * chains to the full one with TableEntryType.NotSet and empty strings.
 */
using System;

namespace ValmeTec.Sports.Services.TypeDefs
{
    public sealed class LeagueScheduleTableEntry
    {
        public LeagueScheduleTableEntry()
            : this(TableEntryType.NotSet, string.Empty, string.Empty)
        {
        }

        public LeagueScheduleTableEntry(TableEntryType type, string text, string imageSrc)
        {
            Type = type;
            Text = text;
            ImgSrc = imageSrc;
        }

        public TableEntryType Type { get; set; }
        public string Text { get; set; }
        public string ImgSrc { get; set; }
    }
}
