/*
 * Compares the assembly's informational version with the version reported by the database. If the
 * database's version is higher, it shows a message, starts Updater.exe and shuts the application
 * down.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Reflection;

namespace Shared.Database
{
    public class Validate
    {
        /// <summary>
        /// Because this is async void, callers can't await it, and the check finishes after they
        /// have moved on.
        /// </summary>
        public async static void ValidateVersion(BaseApplication app)
        {
            Version? localVersion = Database.ParseSimple(Assembly.GetExecutingAssembly().GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion);
            Version? cloudVersion = await Database.GetVersion();
            if(localVersion < cloudVersion)
            {
                _ = MessageBox.Show($"Die Datenbank hat eine höhere Version als der Client,\nder Client muss upgedated werden!");
                _ = Process.Start("Updater.exe");
                app.Shutdown();
            }
        }
    }
}
