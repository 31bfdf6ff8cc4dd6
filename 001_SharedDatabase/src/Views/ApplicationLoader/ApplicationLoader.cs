/*
 * What the database part needs from the program that loads it: a log, the settings window's save
 * event and a restart.
 */
using System.Diagnostics;
using System.Windows;

namespace Shared.Views.ApplicationLoader
{
    public interface IApplicationLogger
    {
        void LogMessage(string message);
    }

    public interface ISettingsManager
    {
        event EventHandler OnSaveSettings;
    }

    public static class ApplicationHelper
    {
        /// <summary>
        /// Starts this program again, elevated when asAdmin is set, and ends the running one.
        /// </summary>
        public static void Restart(bool asAdmin)
        {
            Process.Start(new ProcessStartInfo(Environment.ProcessPath!) { UseShellExecute = true, Verb = asAdmin ? "runas" : "" });
            Application.Current.Shutdown();
        }
    }
}
