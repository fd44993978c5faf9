/*
 * Reads a feature switch's id and flag; a missing or non-bool IsEnabled leaves the feature off.
 */
namespace Platform.Configuration.Manifest
{
    /// <summary>
    /// A feature switch of the manifest.
    /// </summary>
    public sealed class Feature
    {
        public Feature(DictionaryConfigurationItem item)
        {
            this.Id = item.GetString("Id");
            this.IsEnabled = item.GetBool("IsEnabled");
        }

        public string Id { get; private set; }

        public bool IsEnabled { get; private set; }
    }
}
