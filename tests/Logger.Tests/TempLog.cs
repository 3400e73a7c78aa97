using System;
using System.Diagnostics;
using System.IO;
using Xunit;

// Log is one static object for the whole process, so no two tests run at the same time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Logger.Tests
{
    /// <summary>
    /// A FileTraceListener added to Log.Listeners, as an application adds it, writing into a new
    /// temporary folder. Dispose removes it and the folder.
    /// </summary>
    sealed class TempLog : IDisposable
    {
        public readonly string Folder;
        public readonly FileTraceListener Listener;

        public TempLog() : this(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()))
        {
        }

        public TempLog(string folder)
        {
            Folder = folder;
            Listener = new FileTraceListener("Prod", "Prod_{0}.log") { LogFolderPath = Folder, Level = SourceLevels.Verbose };
            Log.Listeners.Add(Listener);
        }

        public string Read()
        {
            using (StreamReader reader = new StreamReader(File.Open(Listener.LogFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                return reader.ReadToEnd();
            }
        }

        public void Dispose()
        {
            Log.Listeners.Remove(Listener);
            Listener.Dispose();
            if (Directory.Exists(Folder))
            {
                Directory.Delete(Folder, true);
            }
        }
    }
}
