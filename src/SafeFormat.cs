using System;
using System.Linq;
using System.Text;

namespace Logger
{
    /// <summary>
    /// Safe manner to do string.Format().  
    /// 
    /// If there is an exception it returns a string containing 
    /// the format and args values.
    /// </summary>
    public class SafeFormat
    {
        /// <summary>
        /// The constructed string
        /// </summary>
        string m_string;

        /// <summary>
        /// Private constructor.
        /// 
        /// Outside callers should call SafeFormat.Format()
        /// and get the object returned in a safe state
        /// </summary>
        private SafeFormat()
        {
        }

        /// <summary>
        /// Format the string
        /// </summary>
        public static SafeFormat Format(string format, params object[] args)
        {
            StringBuilder sb = new StringBuilder();

            try
            {
                // format the string
                sb.AppendFormat(format, args);
            }
            catch (Exception e)
            {
                // Thread termination is rethrown before any fallback text is built, so a bad
                // format never hides an abort or interrupt.
                SmartFolioException.RethrowTerminationException(e);

                // The format was not valid, write the format and args back as text in place of
                // what was written before the failure
                sb.Clear();
                sb.AppendFormat("Formatting exception.  Format: '{0}', Args: ", format);

                if (args != null)
                {
                    try
                    {
                        StringBuilder argsFormat = new StringBuilder();

                        for (int i = 0; i < args.Length; i++)
                        {
                            // Builds one quoted placeholder per argument, so the args are still
                            // written when the caller's format did not fit them. For example,
                            // three args give "'{0}', '{1}', '{2}', ".
                            argsFormat.Append("'{" + i + "}', ");
                        }

                        // If this also fails, for example because an argument's ToString throws,
                        // the text written so far is kept and the args are left out.
                        sb.AppendFormat(argsFormat.ToString(), args);
                    }
                    catch (Exception)
                    {
                        // the args could not be written...leave them out
                    }
                }
            }


            // append any exceptions at the end
            if (args != null)
            {
                bool appendedSeparator = false;

                // Exceptions among the args are appended in full whether or not formatting
                // succeeded, with a single header before the first one.
                foreach (object obj in args)
                {
                    if (obj is Exception)
                    {
                        if (!appendedSeparator)
                        {
                            sb.AppendLine();
                            sb.AppendLine("Exception details:");
                            appendedSeparator = true;
                        }

                        sb.AppendLine(obj.ToString());
                        sb.AppendLine("========================================");
                    }
                }
            }

            return new SafeFormat
            {
                m_string = sb.ToString()
            };
        }

        /// <summary>
        /// Converts to a string.
        /// </summary>
        public static implicit operator string(SafeFormat raw)
        {
            // A null SafeFormat converts to null rather than throwing.
            if (raw != null)
            {
                return raw.m_string;
            }
            else
            {
                return null;
            }
        }

    }
}
