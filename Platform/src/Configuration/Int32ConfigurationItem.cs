namespace Platform.Configuration
{
    /// <summary>
    /// This is the typed wrapper produced for Int32 items by CreateConfigurationItem.
    /// </summary>
    public sealed class Int32ConfigurationItem
    {
        public Int32ConfigurationItem(int configurationItemValue)
        {
            this.Value = configurationItemValue;
        }

        public int Value { get; private set; }
    }
}
