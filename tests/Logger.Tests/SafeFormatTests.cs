/*
 * Checks SafeFormat.Format, whose result converts to string: normal formatting, the fallback text
 * when the format cannot be applied, and the block appended for exception arguments.
 */
using System;
using Xunit;

namespace Logger.Tests
{
    public class SafeFormatTests
    {
        /// <summary>
        /// Its ToString throws, which makes writing the arguments fail inside the fallback text.
        /// </summary>
        class ThrowingToString
        {
            public override string ToString()
            {
                throw new InvalidOperationException();
            }
        }

        [Fact]
        public void Format_GivesTheFormattedText_AndNullConvertsToNull()
        {
            Assert.Equal("a 1 b", (string)SafeFormat.Format("a {0} b", 1));
            // A null SafeFormat converts to a null string instead of throwing.
            Assert.Null((string)(SafeFormat)null);
        }

        [Fact]
        public void Format_WritesABadFormatAndItsArgumentsBack_OrLeavesOutArgumentsThatCannotBeWritten()
        {
            // Two placeholders with only one argument cannot be formatted, so the fallback quotes
            // the format and each argument.
            Assert.Contains("Formatting exception.  Format: '{0} {1}', Args: 'x', ", (string)SafeFormat.Format("{0} {1}", "x"));
            Assert.Contains("Formatting exception.  Format: '{0}', Args: ", (string)SafeFormat.Format("{0}", new ThrowingToString()));
        }

        [Fact]
        public void Format_AppendsEveryExceptionArgumentInFull()
        {
            Exception first = new InvalidOperationException("first");
            Exception second = new ArgumentException("second");
            // Exceptions still fill the placeholders and are then written again in full under an
            // Exception details heading, each one followed by a line of equals signs.
            string text = SafeFormat.Format("failed: {0}", first, second);
            Assert.Equal("failed: " + first + Environment.NewLine + "Exception details:" + Environment.NewLine
                + first + Environment.NewLine + "========================================" + Environment.NewLine
                + second + Environment.NewLine + "========================================" + Environment.NewLine, text);
        }
    }
}
