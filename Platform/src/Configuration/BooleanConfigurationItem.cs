/*
 * Wraps a single boolean configuration value that only the constructor can set.
 */
namespace Platform.Configuration
{
    public sealed class BooleanConfigurationItem
    {
        public BooleanConfigurationItem(bool configurationItemValue)
        {
            this.Value = configurationItemValue;
        }

        public bool Value { get; private set; }
    }
}
