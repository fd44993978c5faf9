using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Runtime.Serialization;
using System.Threading;

namespace ValmeTec.Phone.WeatherSharedServices
{
    public class WeatherConfigurationCache : IConfigurationCache
    {
        private static Lazy<WeatherConfigurationCache> instance = new Lazy<WeatherConfigurationCache>(() => new WeatherConfigurationCache());
        private static List<Type> knownTypes = new List<Type>() { typeof(Dictionary<string, GeocodeLocation>) };
        public static readonly string FileName = "WeatherConfigurationCache.txt";
        private static Mutex mutex = new Mutex(false, "WeatherConfigurationCacheMutex");
        private Dictionary<string, object> configuration = new Dictionary<string, object>();

        private WeatherConfigurationCache()
            : base()
        {
            Initialize();
        }

        public static WeatherConfigurationCache Instance
        {
            get
            {
                return instance.Value;
            }
        }
    
        private void Initialize()
        {
            LoadConfig();
        }
    
        private void LoadConfig()
        {
            mutex.WaitOne();
    
            try
            {
                using(IsolatedStorageFile storage = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    if(storage.FileExists(FileName))
                    {
                        using(IsolatedStorageFileStream fileStream = new IsolatedStorageFileStream(FileName, System.IO.FileMode.OpenOrCreate, storage))
                        {
                            DataContractSerializer serializer = new DataContractSerializer(typeof(Dictionary<string, object>), knownTypes);
                            Dictionary<string, object> configurationFromFile = serializer.ReadObject(fileStream) as Dictionary<string, object>;
                            if(configurationFromFile != null && configurationFromFile.Count > 0)
                            {
                                configuration = configurationFromFile;
                            }
                        }
    
                        if(configuration == null || configuration.Count == 0)
                        {
                            storage.DeleteFile(FileName);
                        }
                    }
                }
            }
            catch
            {
                #if DEBUG
                System.Diagnostics.Debugger.Break();
                #endif
            }
            finally
            {
                mutex.ReleaseMutex();
            }
        }
    
        public void SaveConfig()
        {
            mutex.WaitOne();
    
            try
            {
                using(IsolatedStorageFile storage = IsolatedStorageFile.GetUserStoreForApplication())
                using(IsolatedStorageFileStream fileStream = new IsolatedStorageFileStream(FileName, System.IO.FileMode.Create, storage))
                {
                    DataContractSerializer serializer = new DataContractSerializer(typeof(Dictionary<string, object>), knownTypes);
                    serializer.WriteObject(fileStream, configuration);
                }
            }
            catch
            {
                #if DEBUG
                System.Diagnostics.Debugger.Break();
                #endif
                using(IsolatedStorageFile storage = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    if(storage.FileExists(FileName))
                    {
                        storage.DeleteFile(FileName);
                    }
                }
                throw;
            }
            finally
            {
                mutex.ReleaseMutex();
            }
        }
    
        public void UpdateConfig(IEnumerable<KeyValuePair<string, object>> config)
        {
            foreach(var item in config)
            {
                configuration[item.Key] = item.Value;
            }
        }

        public T Get<T>(string key)
        {
            return (T)configuration[key];
        }

        public bool TryGet<T>(string key, out T value)
        {
            try
            {
                if(Contains(key))
                {
                    value = (T)configuration[key];
                    return true;
                }
            }
            catch(Exception)
            {
            }

            value = default(T);
            return false;
        }

        public bool Contains(string key)
        {
            return configuration.ContainsKey(key);
        }
        
        public void Set<T>(string key, T value)
        {
            configuration[key] = value;
        }
    }
}
