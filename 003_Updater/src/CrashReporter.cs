using System.IO;

namespace Updater
{
    /// <summary>
    /// Appends every unhandled exception of the program to crash.log beside the program.
    /// </summary>
    public static class CrashReporter
    {
        public static string LogFile => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "crash.log");

        public static void Initialize()
        {
            AppDomain.CurrentDomain.UnhandledException += (_, e) => File.AppendAllText(LogFile, $"{DateTime.Now}: {e.ExceptionObject}{Environment.NewLine}");
        }
    }
}
