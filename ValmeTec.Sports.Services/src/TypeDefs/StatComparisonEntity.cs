/*
 * One stat row comparing two entities side by side as text, with an integer Index left at 0 unless
 * assigned.
 */
namespace ValmeTec.Sports.Services.TypeDefs
{
    public sealed class StatComparisonEntity
    {
        public StatComparisonEntity()
        {
            StatName = string.Empty;
            FirstEntity = string.Empty;
            SecondEnity = string.Empty;
        }
        public string StatName { get; set; }
        public string FirstEntity { get; set; }
        public string SecondEnity { get; set; }

        public int Index { get; set; }
    }
}
