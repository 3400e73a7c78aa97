using System;
using System.IO;
using System.Security;

using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Reflection;


namespace Logger
{
    /// <summary>
    /// A TraceListener that writes information into a log file.
    /// </summary>
    public class FileTraceListener : TraceListener
    {
        /// <summary>
        /// Default directory where all logs are stored
        /// </summary>
        private const string DEFAULT_LOG_FOLDER = @"C:\Logs";

        /// <summary>
        /// Default Logging level, show Information, Warning, Error and Critical trace
        /// </summary>
        private const SourceLevels DEFAULT_LOG_LEVEL = SourceLevels.Information;

        /// <summary>
        /// Directory where the log files are stored
        /// </summary>
        private string m_logFolderPath = DEFAULT_LOG_FOLDER;

        /// <summary>
        /// Logging level
        /// </summary>
        private SourceLevels m_level = DEFAULT_LOG_LEVEL;

        /// <summary>
        /// Whether the log file is opened
        /// </summary>
        private bool m_isLogFileOpened = false;

        /// <summary>
        /// Product name , used to construct log file name
        /// </summary>
        private string m_productName;

        /// <summary>
        /// Full path to the Log file
        /// </summary>
        private string m_logFilePath;

        /// <summary>
        /// Log file format
        /// </summary>
        private string m_logFileFormat;

        /// <summary>
        /// Writer to log file
        /// </summary>
        private StreamWriter m_writer;

        /// <summary>
        /// Whether a failure to open the log file is being reported
        /// </summary>
        private bool m_isReportingOpenFailure = false;

        /// <summary>
        /// FileTraceListener by default write to file directory "C:\logs"
        /// and with default logging level Information
        /// </summary>
        /// <param name="productName">The product name</param>
        /// <param name="logFileFormat">Log file format</param>
        public FileTraceListener(string productName, string logFileFormat)
        {
            // The listener filter starts at Information and applies in addition to the source
            // switch.
            this.m_productName = productName;
            this.m_logFileFormat = logFileFormat;
            this.Filter = new EventTypeFilter(this.m_level);
        }

        /// <summary>
        /// The path of the directory where all logs are stored
        /// </summary>
        public string LogFolderPath
        {
            get { return m_logFolderPath; }
            set 
            { 
                m_logFolderPath = value;
                // Clearing the flag makes the next write close the current file and open one in
                // the new folder.
                m_isLogFileOpened = false;
            }
        }

        /// <summary>
        /// Gets the file path of the log
        /// </summary>
        public string LogFilePath
        {
            get { return m_logFilePath; }
        }

        /// <summary>
        /// Log Level
        /// </summary>
        public SourceLevels Level
        {
            get { return this.m_level; }
            set 
            {
                this.m_level = value;
                // The filter is replaced so that the new level applies from the next event.
                this.Filter = new EventTypeFilter(this.m_level);
            }
        }

        /// <summary>
        /// Open the log file and create a StreamWriter for the log file
        /// </summary>
        public void OpenLogFile()
        {
            if (!m_isLogFileOpened)
            {
                // This placeholder is what the failure message shows if computing the path throws
                // an IOException.
                string logFilePath = "<undefined>";
                try
                {
                    if (m_writer != null)
                    {
                        try
                        {
                            m_writer.Close();
                        }
                        catch (Exception)
                        {
                        }
                    }

                    m_writer = null;
                    m_logFilePath = string.Empty;

                    logFilePath = GetLogFilePath();

                    if (File.Exists(logFilePath))
                    {
                        // Resets attributes such as read-only so that the open below can succeed
                        // on an existing file.
                        File.SetAttributes(logFilePath, FileAttributes.Normal);
                    }

                    // FileShare.ReadWrite lets other processes open and write the same file at the
                    // same time.
                    Stream st = File.Open(logFilePath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
                    
                    m_writer = new StreamWriter(st);
                    // OpenOrCreate starts at position 0, so seeking to the end makes writes append
                    // instead of overwrite.
                    st.Position = st.Length;
                    
                    if (st.Length > 0)
                    {
                        // Separates this session from earlier content in the same file.
                        m_writer.WriteLine("\r\n");
                    }

                    m_writer.AutoFlush = true;

                    WriteHeaderInfo();
                    // The flag is set only after the header is written. After an IOException it
                    // stays false, so every later write retries the open. Only IOException is
                    // caught; other exceptions, including those from the user lookup, reach the
                    // caller of the trace.
                    m_isLogFileOpened = true;
                    m_logFilePath = logFilePath;
                }
                catch (IOException e)
                {
                    // When this listener is also among the Trace listeners, the report comes back
                    // here and fails again; the flag stops that from recursing without end.
                    if (!m_isReportingOpenFailure)
                    {
                        m_isReportingOpenFailure = true;
                        try
                        {
                            System.Diagnostics.Trace.WriteLine(string.Format("Can not open log file {0}\nReason: {1}", logFilePath, e));
                        }
                        finally
                        {
                            m_isReportingOpenFailure = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Get the log file path
        /// </summary>
        /// <returns>log file path</returns>
        private string GetLogFilePath()
        {
            string logFilePath = string.Empty;

            //Check/create log directory            
            if (!string.IsNullOrEmpty(m_logFolderPath) && !Directory.Exists(m_logFolderPath))
            {
                try
                {
                    // Failures are ignored here; the File.Open that follows reports the problem.
                    Directory.CreateDirectory(m_logFolderPath);
                }
                catch (System.UnauthorizedAccessException)
                {
                }
                catch (System.IO.IOException)
                {
                }
                catch (System.ArgumentException)
                {
                }

            }

            Version v = Assembly.GetExecutingAssembly().GetName().Version;

            string dateAndVersion = string.Format("{0}_{1}_{2}_{3}", System.DateTime.Now.Year, System.DateTime.Now.Month, System.DateTime.Now.Day, v.ToString());

            // m_logFileFormat must contain {0} for the date and version to appear. A bad format
            // throws FormatException, which the IOException handler does not catch.
            logFilePath = string.Format(m_logFileFormat, dateAndVersion);
            
            if (m_logFolderPath != null)
            {
                // With a null folder, the file name is relative to the current directory.
                logFilePath = Path.Combine(m_logFolderPath, logFilePath);
            }
            return logFilePath;
        }

        /// <summary>
        /// Write information about the application into the Log file.
        /// </summary>
        private void WriteHeaderInfo()
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            Version v = assembly.GetName().Version;

            string strNetDomain = string.Empty;
            string strNetUser = string.Empty;

            // This throws if the lookup fails, which aborts opening the file.
            Credential.GetCurrentUserInfo(ref strNetUser, ref strNetDomain);

            Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();

            m_writer.WriteLine("==============================================================================================================");
            m_writer.WriteLine(string.Empty);
            m_writer.WriteLine(string.Format("	{0} [Version: {1}] Logging started at {2}", m_productName, v.ToString(), DateTime.Now.ToString()));
            m_writer.WriteLine(string.Empty);
            m_writer.WriteLine(string.Format("	OS Version: {0} ({1}-bit)	CLR Version: {2}",
                                                System.Environment.OSVersion.ToString(),
                                                Is64BitWindowsOS()? 64 : 32,
                                                System.Environment.Version.ToString()));
            m_writer.WriteLine(string.Format("	Language: {0}	UI Language: {1}",
                                                System.Threading.Thread.CurrentThread.CurrentCulture.DisplayName,
                                                System.Threading.Thread.CurrentThread.CurrentUICulture.DisplayName));
            m_writer.WriteLine(string.Format("	User Domain: {0}	Username(Local Session):   {1}",
                                                System.Environment.UserDomainName,
                                                System.Environment.UserName));
            m_writer.WriteLine(string.Format("	User Domain: {0}	Username(Network Session): {1}",
                                                strNetDomain,
                                                strNetUser));

            
            // "Mode" is the bitness of the process; the OS bitness is written above.
            m_writer.WriteLine(string.Format("	Loglevel: {0}	Mode: {1}-bit", this.m_level.ToString(), IntPtr.Size * 8));
            m_writer.WriteLine(string.Empty);
            m_writer.WriteLine("Loaded Assemblies:");
            
            foreach (Assembly assemb in assemblies)
            {
                m_writer.WriteLine(string.Format("	{0}", assemb.FullName));
                m_writer.WriteLine(string.Empty);
            }


            m_writer.WriteLine("==============================================================================================================");
            m_writer.WriteLine(string.Empty);
            m_writer.WriteLine(string.Empty);
        }

        /// <summary>
        /// Check whether the windows system is 32 bit or 64 bit
        /// </summary>
        /// <returns>true/false</returns>
        private bool Is64BitWindowsOS()
        {
            bool is64bits = false;
            try
            {
                String architecture = Environment.GetEnvironmentVariable("PROCESSOR_ARCHITECTURE");
                String wow64Architecture = Environment.GetEnvironmentVariable("PROCESSOR_ARCHITEW6432");

                // PROCESSOR_ARCHITEW6432 is set for a 32-bit process on 64-bit Windows, so
                // checking both reports the OS rather than the process. Only amd64 counts as
                // 64-bit.
                if (String.Compare(architecture, "amd64", true) == 0 || String.Compare(wow64Architecture, "amd64", true) == 0)
                {
                    is64bits = true;
                }
                else
                {
                    is64bits = false;
                }
            }
            catch (SecurityException)
            {
            }
            
            return is64bits;
        }

        /// <summary>
        /// Dispose the log file TraceListener
        /// </summary>
        /// <param name="disposing">determine whether to dispose</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_writer != null)
                {
                    m_writer.Dispose();
                    m_writer = null;
                }
            }

            base.Dispose(disposing);
        }
       
        /// <summary>
        ///  Writes trace information, a message, and event information to the text file or stream.
        /// </summary>
        /// <param name="eventCache">
        /// A System.Diagnostics.TraceEventCache object that contains
        /// the current process ID, thread ID, and stack trace information.
        /// </param>
        /// <param name="source">A name used to identify the output, typically the name of the application that generated the trace event.</param>
        /// <param name="eventType">
        /// One of the System.Diagnostics.TraceEventType values specifying
        /// the event type of the trace data.
        /// </param>
        /// <param name="id">A numeric identifier for the event.</param>
        /// <param name="message">A message to write.</param>
        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string message)
        {
            // Checking the filter here keeps the level rule when this method is called directly.
            if (Filter.ShouldTrace(eventCache, source, eventType, id, message, null, null, null))
            {
                string date = DateTime.Now.ToString();

                string infoStr = string.Format("{0} {1}: {2} {3}", date, source, eventType.ToString(), message);

                // The lock serializes the open and the writes for threads that share this
                // listener.
                lock (this)
                {
                    this.OpenLogFile();
                    if (m_writer != null)
                    {
                        // Another process may have written to the shared file since the last write.
                        m_writer.BaseStream.Seek(0, SeekOrigin.End);
                        m_writer.WriteLine(infoStr);
                    }
                }
            }
        }

        /// <summary>
        /// The object, category and Write overloads do nothing. Only WriteLine(string) and
        /// TraceEvent reach the file.
        /// </summary>
        public override void WriteLine(object o)
        {
            ;
        }

        public override void WriteLine(object o, string category)
        {
            ;
        }

        public override void WriteLine(string message)
        {
            lock (this)
            {
                this.OpenLogFile();
                if (m_writer != null)
                {
                    m_writer.BaseStream.Seek(0, SeekOrigin.End);
                    m_writer.WriteLine(message);
                }
            }
        }

        public override void WriteLine(string message, string category)
        {
            ;
        }

        public override void Write(object o)
        {
            ;
        }

        public override void Write(object o, string category)
        {
            ;
        }

        public override void Write(string message)
        {
            ;
        }

        public override void Write(string message, string category)
        {
            ;
        }
    }
}
