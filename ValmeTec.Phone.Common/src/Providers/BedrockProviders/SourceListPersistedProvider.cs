/*
 * Loads the news-source list that is stored in settings, seeding that storage from a wrapped
 * provider while settingsManager.IsFRE("NewsSources") holds. Seeding fetches the wrapped
 * provider's items into CompleteSources, keeps only the Featured ones, and stores their ids as one
 * collection string along with each source's JSON as metadata keyed by id. It then calls
 * CommitFREDone. Every call, seeded or not, rebuilds the result from settings: it reads the stored
 * id collection, looks up each id's metadata and deserializes it into a SourceModel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ValmeTec.Phone.Common.Models;
using ValmeTec.Phone.Common.Settings;
using ValmeTec.Phone.Common.Utils;
using Newtonsoft.Json;

namespace ValmeTec.Phone.Common.Providers.BedrockProviders
{
    public class SourceListPersistedProvider : IItemsProvider<SourceModel>
    {
        IItemsProvider<SourceModel> provider;
        public List<SourceModel> CompleteSources;
        public List<SourceModel> SelectedSources;

        public SourceListPersistedProvider(IItemsProvider<SourceModel> provider)
        {
            this.provider = provider;
            this.CompleteSources = new List<SourceModel>();
            this.SelectedSources = new List<SourceModel>();
        }

        public async Task<IEnumerable<SourceModel>> GetItems(NetworkOptions networkOptions = NetworkOptions.None)
        {
            return await GetPersistedSources(networkOptions);
        }
        
        public async Task<List<SourceModel>> GetPersistedSources(NetworkOptions networkOptions = NetworkOptions.None)
        {
            // The settings manager is resolved from the container on each call rather than held in
            // a field.
            var settingsManager = ApplicationService.Container.Resolve<ISettingsManager>();            

            if (settingsManager.IsFRE("NewsSources"))
            {
                var sourcesMetadata = new Dictionary<string, string>();

                // A non-empty CompleteSources from an earlier call is reused, so the wrapped
                // provider is only queried while the cache is empty.
                if (this.CompleteSources == null || this.CompleteSources.Count == 0)
                {        
                    var sources = await provider.GetItems(networkOptions);
                        
                    if (sources == null || sources.Count() == 0)
                    {
                        // Returning here skips CommitFREDone, so the next call runs the seeding
                        // branch again and retries the fetch.
                        return null;
                    }

                    this.CompleteSources = (sources != null ? sources.ToList() : new List<SourceModel>());
                }                    

                var featuredSources = this.CompleteSources.Where(s => s.Type == SourceType.Featured).ToList();

                // Dictionary.Add throws ArgumentException if two featured sources share an Id.
                featuredSources.ForEach((s) => sourcesMetadata.Add(s.Id, JsonConvert.SerializeObject(s)));
                var savedSources = featuredSources.Select(s => s.Id);

                // The id collection is encoded by GetCollectionFromItems and decoded by
                // GetItemsFromCollection below, so the two must stay paired.
                string sidebarItems = Settings.Settings.GetCollectionFromItems(savedSources);
                settingsManager.SetEntityValue(EntityTypes.source, sidebarItems, sourcesMetadata); 

                // Committing only after both the ids and the metadata are written means an
                // interrupted seed is redone on the next call.
                settingsManager.CommitFREDone("NewsSources"); 
            }

            // Fetch the sources from metadata
            string serializedSourcesIds = settingsManager.GetEntityValue(EntityTypes.source);
            string[] sourceIds = Settings.Settings.GetItemsFromCollection(serializedSourcesIds);            
            var newsSources = new List<SourceModel>();

            // Results follow the order of the stored ids, which is the order of the featured
            // sources in CompleteSources.
            foreach (string sourceId in sourceIds)
            {
                string serializedNewsSource = settingsManager.GetEntityMetadata(sourceId, EntityTypes.source);
                newsSources.Add(JsonConvert.DeserializeObject<SourceModel>(serializedNewsSource));
            }
            return newsSources;
        }
    }
}
