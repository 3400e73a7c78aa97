/*
 * Checks SmartFolioException's helpers, which chain inner messages into one line, add a prefix and
 * a stack trace, and rethrow only thread termination exceptions.
 */
using System;
using System.Threading;
using Xunit;

namespace Logger.Tests
{
    public class SmartFolioExceptionTests
    {
        [Fact]
        public void ExtendedMessage_JoinsTheInnerMessages_AndWithStackTraceAddsTheOuterTrace()
        {
            try
            {
                // The messages of the exception and of each inner one are joined with ": ", from
                // the outermost inward.
                throw new SmartFolioException("Load failed", new Exception("Read failed", new Exception("File missing")));
            }
            catch (SmartFolioException e)
            {
                Assert.Equal("Load failed: Read failed: File missing", SmartFolioException.ExtendedMessage(e));
                // The prefix comes first, then a bare \n rather than Environment.NewLine, then
                // only the outer exception's stack trace.
                Assert.Equal("Opening: Load failed: Read failed: File missing\n" + e.StackTrace, SmartFolioException.ExtendedMessageWithStackTrace("Opening", e));
                Assert.Contains(nameof(ExtendedMessage_JoinsTheInnerMessages_AndWithStackTraceAddsTheOuterTrace), e.StackTrace);
            }
        }

        [Fact]
        public void RethrowTerminationException_RethrowsOnlyThreadTermination()
        {
            ThreadInterruptedException interrupted = new ThreadInterruptedException();
            Assert.Same(interrupted, Assert.Throws<ThreadInterruptedException>(() => SmartFolioException.RethrowTerminationException(interrupted)));
            // Any other exception type returns normally, so the test passes by reaching its end.
            SmartFolioException.RethrowTerminationException(new InvalidOperationException());
        }
    }
}
