/*
 * Drives FileTraceListener through Log and Trace, each test writing into its own TempLog folder
 * and reading the file back. The tests cover the header, event lines, file naming, appending
 * across sessions, moving folders and recovering from a path that cannot be opened. TempLog adds
 * the listener to Log.Listeners, so Log calls reach it directly. Disposing TempLog removes the
 * listener and deletes the folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Logger.Tests
{
    public class FileTraceListenerTests
    {
        [Fact]
        public void WritesHeaderThenOneLineAnEvent_IntoANamedFileInACreatedFolder()
        {
            using (TempLog log = new TempLog())
            {
                // TempLog set the listener to Verbose; lowering it to Warning is what keeps the
                // Information call below out of the file.
                log.Listener.Level = SourceLevels.Warning;
                Log.Warning("first {0}", "event");
                Log.Information("filtered by the listener");
                // Calling WriteLine on the listener skips Log and its level filter, and the last
                // assertion expects this text as the file's final line.
                log.Listener.WriteLine("a plain line");

                DateTime now = DateTime.Now;
                // The expected name fills the {0} of Prod_{0}.log with the year, month and day,
                // unpadded and joined by underscores, then the version of the Log assembly.
                string fileName = string.Format("Prod_{0}_{1}_{2}_{3}.log", now.Year, now.Month, now.Day, typeof(Log).Assembly.GetName().Version);
                Assert.Equal(Path.Combine(log.Folder, fileName), log.Listener.LogFilePath);

                // Splitting on NewLine leaves an empty last element after the final line break, so
                // the plain line is checked at Length - 2.
                string[] lines = log.Read().Split(Environment.NewLine);
                Assert.StartsWith("=====", lines[0]);
                Assert.Contains(lines, l => l.StartsWith("\tProd [Version: "));
                Assert.Contains(lines, l => l.EndsWith("Username(Network Session): " + Environment.UserName));
                Assert.Contains(lines, l => l.StartsWith("\tLoglevel: Warning\t"));
                // An event line ends with the level, the calling class and method, a colon, then
                // the formatted message.
                Assert.Contains(lines, l => l.EndsWith(": Warning FileTraceListenerTests." + nameof(WritesHeaderThenOneLineAnEvent_IntoANamedFileInACreatedFolder) + ": first event"));
                Assert.DoesNotContain(lines, l => l.Contains("filtered by the listener"));
                Assert.Equal("a plain line", lines[lines.Length - 2]);
            }
        }

        [Fact]
        public void AppendsToAnExistingFileAfterASeparator_AndMovesToANewFolder()
        {
            using (TempLog log = new TempLog())
            {
                Log.Information("first session");
                string first = log.Read();
                // Removing the first listener before the second one opens the same folder leaves
                // one listener for each Log call; log.Listener is not disposed and can still be
                // called.
                Log.Listeners.Remove(log.Listener);

                using (TempLog second = new TempLog(log.Folder))
                {
                    Log.Information("second session");
                    string text = second.Read();
                    // A second listener on an existing file appends to it: the old text, a literal
                    // \r\n, a NewLine, then a fresh header starting with =====.
                    Assert.StartsWith(first + "\r\n" + Environment.NewLine + "=====", text);
                    Assert.EndsWith("second session" + Environment.NewLine, text);
                    // The removed first listener still writes into the same file, and its line
                    // lands after the second session's.
                    log.Listener.WriteLine("first session again");
                    Assert.EndsWith("second session" + Environment.NewLine + "first session again" + Environment.NewLine, second.Read());

                    string moved = Path.Combine(log.Folder, "moved");
                    // Setting LogFolderPath moves later writes into the new folder, which does not
                    // exist yet, and the old file gets none of them.
                    second.Listener.LogFolderPath = moved;
                    Log.Information("after the move");
                    Assert.Equal(moved, Path.GetDirectoryName(second.Listener.LogFilePath));
                    Assert.Contains("after the move", second.Read());
                    Assert.DoesNotContain("after the move", log.Read());
                }
            }
        }

        [Fact]
        public void AFileThatCannotBeOpened_ThrowsNothing_AndIsTriedAgainAtTheNextWrite()
        {
            using (TempLog log = new TempLog())
            {
                Directory.CreateDirectory(log.Folder);
                string blocker = Path.Combine(log.Folder, "blocker");
                // A plain file sits where the log folder should go, so the listener can neither
                // create the folder nor open its file.
                File.WriteAllText(blocker, "a file where the folder should be");
                log.Listener.LogFolderPath = blocker;

                Log.Information("lost");
                // The failed open leaves LogFilePath empty, and Log.Information returned without
                // throwing.
                Assert.Equal(string.Empty, log.Listener.LogFilePath);
                // The same failure through Trace.WriteLine must not throw either; the finally
                // removes the listener from Trace so later tests are not affected.
                Trace.Listeners.Add(log.Listener);
                try
                {
                    Trace.WriteLine("lost");
                }
                finally
                {
                    Trace.Listeners.Remove(log.Listener);
                }

                // Once the blocker is gone, the next write tries again, creates the folder and
                // opens the file, so only the later message is kept.
                File.Delete(blocker);
                Log.Information("kept");
                Assert.Equal(blocker, Path.GetDirectoryName(log.Listener.LogFilePath));
                string text = log.Read();
                Assert.Contains("kept", text);
                Assert.DoesNotContain("lost", text);
            }
        }
    }
}
