/*
 * Carries display strings for a live score header, mostly paired labels and values plus round
 * status text. The constructor sets every field to an empty string except CurrentRoundDisplay,
 * which starts as the localized string looked up under NoValue, so no field starts null.
 */
namespace ValmeTec.Sports.Services.TypeDefs
{
    public sealed class LiveScoreType
    {
        public LiveScoreType()
        {
            CurrentRoundDisplay = LocStrings.GetString("NoValue");
            CurrentRoundStatus = string.Empty;
            ParName = string.Empty;
            ParValue = string.Empty;
            PurseName = string.Empty;
            PurseValue = string.Empty;
            TourName = string.Empty;
            YardsName = string.Empty;
            YardsValue = string.Empty;
            Width = string.Empty;
        }

        public string TourName { get; set; }
        public string CurrentRoundStatus { get; set; }
        public string CurrentRoundDisplay { get; set; }
        public string PurseName { get; set; }
        public string PurseValue { get; set; }
        public string ParName { get; set; }
        public string ParValue { get; set; }
        public string YardsName { get; set; }
        public string YardsValue { get; set; }
        public string Width { get; set; }
    }
}
