namespace Platform.Configuration
{
    /// <summary>
    /// Configuration object representing a string value.
    /// </summary>
    public sealed class StringConfigurationItem
    {
        /// <summary>
        /// Initializes a new instance of the StringConfigurationItem class.
        /// </summary>
        /// <param name="configurationItemValue">String value for this configuration item.</param>
        public StringConfigurationItem(string configurationItemValue)
        {
            // The value is stored exactly as given, so null is kept as null.
            this.Value = configurationItemValue;
        }

        /// <summary>
        /// Gets string value.
        /// </summary>
        public string Value { get; private set; }
    }
}
