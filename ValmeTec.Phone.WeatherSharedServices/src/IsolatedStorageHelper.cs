/*
 * Saves and loads single objects as files in the application's isolated storage using
 * DataContractSerializer, which writes XML. Both file methods can take a named mutex, so callers
 * that pass the same name take turns on the file. The mutex is taken before the store is opened
 * and released in finally even if serialization throws. Readers should check IsFileExist first,
 * because opening a missing file throws.
 */
using System.IO;
using System.IO.IsolatedStorage;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Threading;
using ValmeTec.Phone.WeatherSharedServices;

namespace ValmeTec.Phone.WeatherSharedServices
{
    public static class IsolatedStorageHelper
    {
        public static void WriteObjectToFileUsingJson<T>(string fileName, T objectToSave, string mutexName = null) where T : class
        {
            Mutex mutex = null;
            if (mutexName != null)
            {
                mutex = new Mutex(false, mutexName);
                mutex.WaitOne();
            }
            try
            {
                using (var savedGames = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    // CreateFile replaces any existing file of that name, so each write overwrites
                    // the previous object instead of appending to it.
                    using (IsolatedStorageFileStream fileStream = savedGames.CreateFile(fileName))
                    {
                        DataContractSerializer serializer = new DataContractSerializer(typeof(T));
                        serializer.WriteObject(fileStream, objectToSave);
                    }
                }
            }
            finally
            {
                // Make sure the mutex is always released
                if (mutex != null)
                {
                    mutex.ReleaseMutex();
                }
            }
        }

        public static T ReadObjectFromFileUsingJson<T>(string fileName, string mutexName = null) where T : class
        {
            Mutex mutex = null;
            if (mutexName != null)
            {
                mutex = new Mutex(false, mutexName);
                mutex.WaitOne();
            }

            T objectRestored = default(T);

            try
            {
                using (var savedGames = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    // FileMode.Open throws when the file is absent; nothing here catches that, so
                    // the exception reaches the caller after the mutex has been released.
                    using (IsolatedStorageFileStream fileStream = savedGames.OpenFile(fileName, FileMode.Open))
                    {
                        DataContractSerializer serializer = new DataContractSerializer(typeof(T));
                        // The as cast yields null instead of throwing when the stored object is
                        // not a T.
                        objectRestored = serializer.ReadObject(fileStream) as T;
                    }
                }
            }
            finally
            {
                // Make sure the mutex is always released
                if (mutex != null)
                {
                    mutex.ReleaseMutex();
                }
            }

            return objectRestored;
        }

        public static bool IsFileExist(string fileName)
        {
            bool fileExist = false;

            using (var savedGames = IsolatedStorageFile.GetUserStoreForApplication())
            {
                fileExist = savedGames.FileExists(fileName);
            }
            return fileExist;
        }
    }
}
