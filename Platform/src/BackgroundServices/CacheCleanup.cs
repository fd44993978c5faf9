using System;
using System.IO.IsolatedStorage;
using System.Threading;
using System.Diagnostics;
using System.Windows;
using System.IO;
using Platform.Diagnostics;

namespace BackgroundServices
{
    public static class CacheCleanup
    {
        const string RootCache = "Cache";
        static LogCategory classLogger = new LogCategory(typeof(CacheCleanup));

        /// <summary>
        /// This is scheduled from the application End method as well as the ScheduledTask Agent, so should never be running both.
        /// This method processes every .del file in the cache folder, deleting the files listed in it, and then deletes
        /// the .del file itself when all its listed files were removed.
        /// </summary>
        public static void Execute(int waitPeriod = -1)
        {
            classLogger.Write(DiagnosticLogLevel.Info, "Executing cache cleanup. ");

            // This named mutex is what keeps the app and the background agent from cleaning at the
            // same time. Both must use the same name, so renaming it on one side ends the
            // exclusion.
            using (Mutex mutex = new Mutex(false, "SecureSharedData"))
            {
                bool mutextAcquired = false;

                try
                {
                    // The default of -1 waits without limit, and 0 tries once and returns at once.
                    // When the mutex is not acquired, nothing is cleaned and only the start and
                    // finish are logged.
                    mutextAcquired = mutex.WaitOne(waitPeriod);
                    if (mutextAcquired)
                    {
                        using (IsolatedStorageFile myIsolatedStorage = IsolatedStorageFile.GetUserStoreForApplication())
                        {
                            if (myIsolatedStorage.DirectoryExists(RootCache))
                            {
                                // GetFileNames returns bare names without the folder, which is why
                                // the folder prefix is added back below.
                                string[] filepaths = myIsolatedStorage.GetFileNames(RootCache + "/*.del");
                                foreach (string filepath in filepaths)
                                {
                                    // This is reset for each .del file, so a failure in one list
                                    // does not keep the other lists from being removed.
                                    bool filesDeleted = true;
                                    String filepathDel = RootCache + "/" + filepath;
                                    ProcessFile(myIsolatedStorage, filepathDel, ref filesDeleted);
                                    //if nothing went wrong proessing all the files in the del file, then also delete the .del file
                                    if (filesDeleted)
                                    {
                                        // A .del file that still names undeleted files is kept and
                                        // read again on the next run. Entries already gone count
                                        // as done, so processing a list twice does no harm.
                                        myIsolatedStorage.DeleteFile(filepathDel);
                                    }
                                }
                            }
                            else
                            {
                                classLogger.Write(DiagnosticLogLevel.Info, "Cache folder not found! ");
                            }
                        }
                    }
                }
                catch (AbandonedMutexException exc)
                {
                    // This is logged only, and no cleanup happens on this pass.
                    classLogger.Write(DiagnosticLogLevel.Exception, string.Format("Abandoned mutex exception: Message {0}: Stack trace {1}", exc.Message, exc.StackTrace));
                }
                catch (Exception exc)
                {
                    classLogger.Write(DiagnosticLogLevel.Exception, string.Format("Failure during background cache maintainence task: Message {0}: Stack trace {1}", exc.Message, exc.StackTrace));
                }
                finally
                {
                    // Release happens only after WaitOne returned true, because releasing a mutex
                    // this thread does not own throws.
                    if (mutextAcquired)
                    {
                        try
                        {
                            mutex.ReleaseMutex();
                        }
                        catch (Exception aexc)
                        {
                            classLogger.Write(DiagnosticLogLevel.Exception, string.Format("Error releasing the mutex: Message {0}: Stack trace {1}", aexc.Message, aexc.StackTrace));
                        }
                    }
                }
            }
            classLogger.Write(DiagnosticLogLevel.Info, "Finished cache cleanup. ");
        }

        /// <summary>
        /// Try and delete the files listed in the passed in file. Sets filesDeleted to false if any listed file
        /// that exists could not be deleted.
        /// </summary>
        static void ProcessFile(IsolatedStorageFile myIsolatedStorage, string filePath, ref bool filesDeleted)
        {
            try
            {
                // Disposing the reader also closes this stream.
                IsolatedStorageFileStream myFileStream = myIsolatedStorage.OpenFile(filePath, FileMode.Open, FileAccess.Read);
                using (var reader = new StreamReader(myFileStream))
                {
                    while (!reader.EndOfStream)
                    {
                        string filepathToDelete = reader.ReadLine();
                        // Listed files that no longer exist are skipped instead of treated as
                        // failures. A list whose files were all removed earlier can therefore
                        // still be deleted.
                        if (myIsolatedStorage.FileExists(filepathToDelete))
                        {
                            bool deleted = TryDeleteFile(myIsolatedStorage, filepathToDelete);
                            if (!deleted)
                            {
                                filesDeleted = false;
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                // Errors are logged here and filesDeleted keeps the value it had reached, so the
                // caller decides about the .del file from that value alone.
                classLogger.Write(DiagnosticLogLevel.Exception, string.Format("Failure in ProcessFile: Message {0}: Stack trace {1}", exc.Message, exc.StackTrace));
            }
        }

        /// <summary>
        /// Try and delete the passed in file. Return true if the file was deleted,
        /// false if the storage or path was missing or the delete failed
        /// </summary>
        static bool TryDeleteFile(IsolatedStorageFile myIsolatedStorage, string filePath)
        {
            bool deletedFile = false;
            // A null store or an empty path returns false without touching storage.
            if ((myIsolatedStorage != null) && (!String.IsNullOrEmpty(filePath)))
            {
                try
                {
                    myIsolatedStorage.DeleteFile(filePath);
                    deletedFile = true;
                }
                catch (Exception exc)
                {
                    classLogger.Write(DiagnosticLogLevel.Exception, string.Format("DeleteFile exception: Message {0}: Stack trace {1}", exc.Message, exc.StackTrace));
                }
            }
            return deletedFile;
        }
    }
}
