/*
 * Mutable pair of name and value strings; a new instance starts with empty strings, not null, in
 * both.
 */
namespace ValmeTec.Sports.Services.TypeDefs
{
    # region Name-Value Pair

    public sealed class NameValuePair
    {
        public NameValuePair()
        {
            Name = string.Empty;
            Value = string.Empty;
        }

        public string Name { get; set; }
        public string Value { get; set; }
    }

    # endregion
}
