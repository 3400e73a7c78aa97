/*
 * Checks Log's static methods: which levels reach the listeners and how the caller is named, the
 * default level and how it filters, how level names are parsed, and the per-thread logical
 * operation id. Each test reads text written by a TempLog listener set to Verbose, so any
 * filtering it sees comes from Log.Level.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Xunit;

namespace Logger.Tests
{
    public class LogTests
    {
        [Fact]
        public void MessagesReachListenersNamingTheCaller_WhenTheLevelAdmitsThem()
        {
            using (TempLog log = new TempLog())
            {
                Log.Critical("critical {0}", 1);
                Log.Error("error {0}", 2);
                Log.Warning("warning {0}", 3);
                Log.Information("information {0}", 4);
                // Verbose is below the default Log.Level of Information, so this call never
                // reaches the Verbose listener.
                Log.Verbose("verbose {0}", 5);

                string text = log.Read();
                // The caller is written as the class name without its namespace, a dot, then the
                // method name.
                string caller = "LogTests." + nameof(MessagesReachListenersNamingTheCaller_WhenTheLevelAdmitsThem);
                Assert.Contains("Critical " + caller + ": critical 1", text);
                Assert.Contains("Error " + caller + ": error 2", text);
                Assert.Contains("Warning " + caller + ": warning 3", text);
                Assert.Contains("Information " + caller + ": information 4", text);
                Assert.DoesNotContain("verbose 5", text);
            }
        }

        [Fact]
        public void Level_IsInformationWithoutConfiguration_AndFiltersWhenSet()
        {
            // This holds only while every test that changes Log.Level puts it back, as the finally
            // below does.
            Assert.Equal(SourceLevels.Information, Log.Level);
            using (TempLog log = new TempLog())
            {
                try
                {
                    Log.Level = SourceLevels.Warning;
                    Log.Information("information");
                    Log.Warning("warning");
                }
                finally
                {
                    Log.Level = SourceLevels.Information;
                }

                string text = log.Read();
                Assert.DoesNotContain("Information LogTests.", text);
                Assert.Contains("Warning LogTests.", text);
            }
        }

        [Fact]
        public void StringToLevel_IgnoresCase_GivesInformationForOtherNames_AndThrowsOnNull()
        {
            // Matching ignores case, and an unknown name such as Loud falls back to Information
            // instead of throwing.
            Assert.Equal(SourceLevels.Verbose, Log.StringToLevel("vErBoSe"));
            Assert.Equal(SourceLevels.Off, Log.StringToLevel("off"));
            Assert.Equal(SourceLevels.Information, Log.StringToLevel("Loud"));
            // Null is not handled and throws NullReferenceException.
            Assert.Throws<NullReferenceException>(() => Log.StringToLevel(null));
        }

        [Fact]
        public void LogicalOperation_TagsThisThreadsMessagesUntilStopped()
        {
            using (TempLog log = new TempLog())
            {
                // The id belongs to this thread, so the thread started below logs without it.
                Log.StartLogicalOperation(42);
                Assert.Equal(42, Log.OperationId);
                Log.Information("inside");
                Thread other = new Thread(() => Log.Information("other thread"));
                other.Start();
                other.Join();
                Log.StopLogicalOperation();
                // StopLogicalOperation clears the id to null, so the message after it carries no
                // tag.
                Assert.Null(Log.OperationId);
                Log.Information("after");

                string[] lines = log.Read().Split(Environment.NewLine);
                // A tagged message has the id in braces just before the caller.
                Assert.EndsWith("{42} LogTests." + nameof(LogicalOperation_TagsThisThreadsMessagesUntilStopped) + ": inside", lines.Single(l => l.EndsWith("inside")));
                Assert.DoesNotContain("{42}", lines.Single(l => l.EndsWith("other thread")));
                Assert.DoesNotContain("{42}", lines.Single(l => l.EndsWith("after")));
            }
        }
    }
}
