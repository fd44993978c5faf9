namespace Platform.Configuration
{
    using System.Threading.Tasks;

    /// <summary>
    /// Interface to load in a file.
    /// </summary>
    internal interface IConfigurationLoader
    {
        /// <summary>
        /// Gets the market that was loaded.
        /// </summary>
        string MarketLoaded { get; }

        /// <summary>
        /// Load the configuration file.
        /// </summary>
        /// <returns>A task encapsulating the returned configuration class. Throws an exception if file could not be found.</returns>
        Task<BinaryConfigurationFileItem> LoadAsync();
    }
}
