using System;
using System.Reflection;
using System.Diagnostics;
using System.Threading;
using System.Security;

namespace Logger
{
    /// <summary>
    /// Diagnostics helper class
    /// </summary>
    public class Log
    {
        /// <summary>
        /// Default Logging level, show Information, Warning, Error and Critical trace
        /// </summary>
        private const SourceLevels DEFAULT_LEVEL = SourceLevels.Information;

        /// <summary>
        /// The trace source all messages are written to
        /// </summary>
        private static TraceSource m_traceSource;

        /// <summary>
        /// Data slot for storing the operation id
        /// </summary>
        private static LocalDataStoreSlot m_dataSlot;

        /// <summary>
        /// Static constructor
        /// 
        /// Configures the trace source and its switch
        /// </summary>
        static Log()
        {
            // The source is named after the process's main module, so configuration for it must
            // use that name.
            m_traceSource = new TraceSource(Process.GetCurrentProcess().MainModule.ModuleName);
            m_dataSlot = Thread.GetNamedDataSlot("App.Log");
            // Removing the "Default" listener keeps messages out of the debug output unless a
            // listener is added.
            m_traceSource.Listeners.Remove("Default");
            // The switch takes its level from the application configuration under "App.Log".
            m_traceSource.Switch = new SourceSwitch("App.Log");

            // A level of Off is raised to DEFAULT_LEVEL, so configuration alone cannot switch
            // logging off; only the Level setter can.
            if (Log.m_traceSource.Switch.Level == SourceLevels.Off)
            {
                Log.m_traceSource.Switch.Level = DEFAULT_LEVEL;
            }
        }

        /// <summary>
        /// Gets/sets the log level
        /// </summary>
        public static SourceLevels Level
        {
            get { return m_traceSource.Switch.Level; }
            set { m_traceSource.Switch.Level = value; }
        }

        /// <summary>
        /// Gets the collection of trace listeners for m_traceSource
        /// object.
        /// </summary>
        public static TraceListenerCollection Listeners
        {
            get { return m_traceSource.Listeners; }
        }

        /// <summary>
        /// Start a logical operation
        /// </summary>
        /// <param name="operationId">The logical operation's id</param>
        public static void StartLogicalOperation(object operationId)
        {
            // The id is kept in a per-thread data slot. It only tags messages from this thread,
            // and it stays until it is replaced or StopLogicalOperation is called.
            Thread.SetData(m_dataSlot, operationId);
        }

        /// <summary>
        /// Stop any current logical operation
        /// </summary>
        public static void StopLogicalOperation()
        {
            Thread.SetData(m_dataSlot, null);
        }

        /// <summary>
        /// Gets the current logical operation
        /// </summary>
        public static object OperationId
        {
            get { return Thread.GetData(m_dataSlot); }
        }

        /// <summary>
        /// Convert a string to a trace level
        /// </summary>
        /// <param name="logLevel">The string representation of the log level</param>
        /// <returns>The mapped source level</returns>
        public static SourceLevels StringToLevel(string logLevel)
        {
            // A null logLevel throws here. Matching ignores case; any unknown string falls
            // through to DEFAULT_LEVEL.
            if (logLevel.Equals("Critical", StringComparison.OrdinalIgnoreCase))
            {
                return SourceLevels.Critical;
            }

            if (logLevel.Equals("Error", StringComparison.OrdinalIgnoreCase))
            {
                return SourceLevels.Error;
            }

            if (logLevel.Equals("Warning", StringComparison.OrdinalIgnoreCase))
            {
                return SourceLevels.Warning;
            }

            if (logLevel.Equals("Information", StringComparison.OrdinalIgnoreCase))
            {
                return SourceLevels.Information;
            }

            if (logLevel.Equals("Verbose", StringComparison.OrdinalIgnoreCase))
            {
                return SourceLevels.Verbose;
            }

            if (logLevel.Equals("Off", StringComparison.OrdinalIgnoreCase))
            {
                return SourceLevels.Off;
            }

            return DEFAULT_LEVEL;
        }


        /// <summary>
        /// TraceEvent
        /// </summary>
        /// <param name="traceEventType">TraceEventType</param>
        /// <param name="format">The format to log with</param>
        /// <param name="skipFrames">The number of frames to skip</param>
        /// <param name="args">the format arguments</param>
        private static void TraceEvent(TraceEventType traceEventType, string format, int skipFrames, params object[] args)
        {
            // SourceLevels is a mask of TraceEventType bits, so the AND is zero exactly when the
            // level excludes this event type. For example, Verbose (16) against Information (15)
            // gives 0. Checking first means suppressed messages cost no formatting or stack walk.
            if (((int)traceEventType & (int)Log.Level) == 0)
            {
                return;
            }

            string logMsg = SafeFormat.Format(format, args);

            object operationId = Log.OperationId;

            // Frame 0 is this method, frame 1 is the Critical/Error/... wrapper, and frame 2 is
            // its caller. skipFrames lets helper layers report their own caller instead.
            StackFrame frame = new StackFrame(2 + skipFrames);
            MethodBase method = frame.GetMethod();

            // The result reads, for example, "{42} Loader.Run: message". The operation id part is
            // omitted when no operation is set.
            string msg = string.Format("{0}{1}.{2}: {3}", operationId == null ? "" : "{" + operationId + "} ", (method == null || method.DeclaringType == null) ? "<Unknown class>" : method.DeclaringType.Name, 
                (method == null)? "<Unknown method>" : method.Name, logMsg);

            m_traceSource.TraceEvent(traceEventType, 0, msg);
        }

        /// <summary>
        /// Write to log file if logging level is Critical enabled
        /// </summary>
        /// <param name="format">The format to log with</param>
        /// <param name="args">the format arguments</param>
        public static void Critical(string format, params object[] args)
        {
            // Public overloads pass 0, so the reported method is the direct caller.
            TraceEvent(TraceEventType.Critical, format, 0, args);
        }

        /// <summary>
        /// Write to log file if logging level is Critical enabled
        /// </summary>
        /// <param name="skipFrames">The number of frames to skip</param>
        /// <param name="format">The format to log with</param>
        /// <param name="args">the format arguments</param>
        internal static void Critical(int skipFrames, string format, params object[] args)
        {
            TraceEvent(TraceEventType.Critical, format, skipFrames, args);
        }

        /// <summary>
        /// Write to log file if logging level is Error enabled
        /// </summary>
        /// <param name="format">The format to log with</param>
        /// <param name="args">the format arguments</param>
        public static void Error(string format, params object[] args)
        {
            TraceEvent(TraceEventType.Error, format, 0, args);
        }

        /// <summary>
        /// Write to log file if logging level is Error enabled
        /// </summary>
        /// <param name="skipFrames">The number of frames to skip</param>
        /// <param name="format">The format to log with</param>
        /// <param name="args">the format arguments</param>
        internal static void Error(int skipFrames, string format, params object[] args)
        {
            TraceEvent(TraceEventType.Error, format, skipFrames, args);
        }
        
        /// <summary>
        /// Write to log file if logging level is Warning enabled
        /// </summary>
        /// <param name="format">The format to log with</param>
        /// <param name="args">the format arguments</param>
        public static void Warning(string format, params object[] args)
        {
            TraceEvent(TraceEventType.Warning, format, 0, args);
        }

        /// <summary>
        /// Write to log file if logging level is Warning enabled
        /// </summary>
        /// <param name="skipFrames">The number of frames to skip</param>
        /// <param name="format">The format to log with</param>
        /// <param name="args">the format arguments</param>
        internal static void Warning(int skipFrames, string format, params object[] args)
        {
            TraceEvent(TraceEventType.Warning, format, skipFrames, args);
        }

        /// <summary>
        /// Write to log file if logging level is Information enabled
        /// </summary>
        /// <param name="format">The format to log with</param>
        /// <param name="args">the format arguments</param>
        public static void Information(string format, params object[] args)
        {
            TraceEvent(TraceEventType.Information, format, 0, args);
        }

        /// <summary>
        /// Write to log file if logging level is Information enabled
        /// </summary>
        /// <param name="skipFrames">The number of frames to skip</param>
        /// <param name="format">The format to log with</param>
        /// <param name="args">the format arguments</param>
        internal static void Information(int skipFrames, string format, params object[] args)
        {
            TraceEvent(TraceEventType.Information, format, skipFrames, args);
        }

        /// <summary>
        /// Write to log file if logging level is Verbose enabled
        /// </summary>
        /// <param name="format">The format to log with</param>
        /// <param name="args">the format arguments</param>
        public static void Verbose(string format, params object[] args)
        {
            TraceEvent(TraceEventType.Verbose, format, 0, args);
        }

        /// <summary>
        /// Write to log file if logging level is Verbose enabled
        /// </summary>
        /// <param name="skipFrames">The number of frames to skip</param>
        /// <param name="format">The format to log with</param>
        /// <param name="args">the format arguments</param>
        internal static void Verbose(int skipFrames, string format, params object[] args)
        {
            TraceEvent(TraceEventType.Verbose, format, skipFrames, args);
        }
    }
}
