using System;
using System.Runtime.Serialization;
using System.Threading;

namespace Logger
{
    /// <summary>
    /// Exception that is thrown in SmartFolio
    /// </summary>
    [Serializable]
    public class SmartFolioException : ApplicationException
    {
        public SmartFolioException()
        {}

        public SmartFolioException(String message)
            : base(message)
        {
        }
        
        public SmartFolioException(String message, Exception inner)
            : base(message, inner)
        {
        }
        
        protected SmartFolioException(
            SerializationInfo info,
            StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Check exception type, see if the exception is caused by termination of current thread.
        /// Throw the exception again if it is.  Otherwise do nothing.
        /// </summary>
        /// <param name="e">The exception to check.</param>
        public static void RethrowTerminationException(Exception e)
        {
            // Interrupt and abort are passed back up, so a catch-all handler that calls this does
            // not swallow the termination of the current thread.
            if (e is ThreadInterruptedException ||
                e is ThreadAbortException)
            {
                throw e;
            }
        }

        /// <summary>
        /// Joins the message of ex and of each inner exception with ": ", outermost first. For
        /// example, "Load failed" wrapping "File missing" gives "Load failed: File missing".
        /// </summary>
        public static string ExtendedMessage(Exception ex)
        {
            string msg = ex.Message;

            while (ex.InnerException != null)
            {
                ex = ex.InnerException;
                msg += ": " + ex.Message;
            }

            return msg;
        }

        public static string ExtendedMessageWithStackTrace(string msg, Exception ex)
        {
            // The stack trace is that of the outermost exception only.
            return string.Format("{0}: {1}\n{2}", msg, ExtendedMessage(ex), ex.StackTrace);
        }
    }
}
