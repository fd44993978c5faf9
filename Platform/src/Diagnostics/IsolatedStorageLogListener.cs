/*
 * Appends log entries to a file in the isolated store, with Write, Flush and Stop all taking one
 * lock so entries do not interleave. The writer is opened at the first Write. Once the open stream
 * has reached maxLogFileSize, the current file is closed and moved to the old name, replacing any
 * earlier old file, and a new file is started, so at most two log files are kept. After Stop the
 * writer is null, so the next Write reopens the current file.
 */
namespace Platform.Diagnostics
{
    using System.IO;
    using System.IO.IsolatedStorage;

    /// <summary>
    /// Writes the platform log to Logs/Platform.log in the isolated store; a full file is moved
    /// to Logs/Platform.old.log and a new one begun.
    /// </summary>
    internal sealed class IsolatedStorageLogListener : LogListener
    {
        private const string LogFolder = "Logs";
        private const string LogFile = "Logs/Platform.log";
        private const string OldLogFile = "Logs/Platform.old.log";
        private readonly object sync = new object();
        private int maxLogFileSize;
        private StreamWriter writer;

        public IsolatedStorageLogListener(int maxLogFileSize)
        {
            this.maxLogFileSize = maxLogFileSize;
        }

        /// <summary>
        /// The new limit takes effect at the next Write's check; a file already past it is rotated
        /// then.
        /// </summary>
        public void SetMaxLogFileSize(int size)
        {
            this.maxLogFileSize = size;
        }

        public override void Write(LogEntry logEntry)
        {
            lock (this.sync)
            {
                // The store is opened only to begin a file: the first time, and when the file is full.
                if (this.writer == null || this.writer.BaseStream.Length >= this.maxLogFileSize)
                {
                    using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
                    {
                        // A null writer means the first Write or a Write after Stop: the existing
                        // Platform.log is reopened in append mode rather than rotated.
                        if (this.writer == null)
                        {
                            store.CreateDirectory(LogFolder);
                        }
                        else
                        {
                            // The writer is closed before the move so the file is no longer held
                            // open.
                            this.writer.Dispose();
                            // MoveFile fails when the target already exists, so the previous old
                            // log is deleted first.
                            if (store.FileExists(OldLogFile))
                            {
                                store.DeleteFile(OldLogFile);
                            }

                            store.MoveFile(LogFile, OldLogFile);
                        }

                        // FileShare.Read lets other readers open the log while this writer holds
                        // it.
                        this.writer = new StreamWriter(store.OpenFile(LogFile, FileMode.Append, FileAccess.Write, FileShare.Read));
                    }
                }

                this.writer.WriteLine(logEntry.ToString());
            }
        }

        public override void Flush()
        {
            lock (this.sync)
            {
                if (this.writer != null)
                {
                    // Pushes the writer's buffered text to the stream, which also brings
                    // BaseStream.Length up to date for the next size check.
                    this.writer.Flush();
                }
            }
        }

        public override void Stop()
        {
            lock (this.sync)
            {
                if (this.writer != null)
                {
                    this.writer.Dispose();
                    // Setting the writer to null makes the next Write reopen the log, so Stop
                    // pauses logging rather than ending it.
                    this.writer = null;
                }
            }
        }
    }
}
