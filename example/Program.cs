using System;
using System.Diagnostics;
using System.IO;

namespace Logger.Example
{
    /// <summary>
    /// Uses the library as an application does: logs to a file in the folder given as the first
    /// argument, at the level of the App.Log switch in App.config or of the second argument.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            // Lets the App.Log switch in App.config set Log.Level.
            TraceConfiguration.Register();

            FileTraceListener listener = new FileTraceListener("Logger.Example", "Logger.Example_{0}.log");
            listener.LogFolderPath = args[0];
            listener.Level = Log.Level;
            Log.Listeners.Add(listener);

            if (args.Length > 1)
            {
                Log.Level = Log.StringToLevel(args[1]);
            }

            Log.StartLogicalOperation(1);

            Log.Critical("Critical message {0}", 1);
            Log.Error("Error message {0}", 2);
            Log.Warning("Warning message {0}", 3);
            Log.Information("Information message {0}", 4);
            Log.Verbose("Verbose message {0}", 5);
            Log.Information("A format that does not fit its arguments: {0} {1}", "only one");

            try
            {
                throw new SmartFolioException("Load failed", new FileNotFoundException("File missing"));
            }
            catch (Exception e)
            {
                SmartFolioException.RethrowTerminationException(e);
                Log.Error("{0}", SmartFolioException.ExtendedMessage(e));
            }

            Log.StopLogicalOperation();

            Console.WriteLine(listener.LogFilePath);
        }
    }
}
