/*
 * Maps a driver name to a new IDatabaseDriver instance. GetDrivers lists the two names that the
 * switch in GetDriverInstance accepts, so the two lists must change together.
 */
using Shared.Database.Driver.Filesystem;
using Shared.Database.Driver.InMemoryFilesystem;
using Shared.Settings;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Shared.Database.Driver
{
    public static class Helper
    {
        public static List<string> GetDrivers()
        {
            return ["Filesystem", "InMemoryFilesystem"];
        }

        public static IDatabaseDriver? GetDriverInstance(string? driver = null)
        {
            // A null argument falls back to the DatabaseDriver setting read through IniParser.
            driver ??= IniParser.GetString("DatabaseDriver", "", "");
            switch (driver)
            {
                case "Filesystem":
                    return new Filesystem.Filesystem();
                case "InMemoryFilesystem":
                    return new InMemoryFilesystem.InMemoryFilesystem();
                // Unknown names are only written to the console, and the caller gets null, which
                // it must check.
                default:
                    Console.WriteLine($"The driver '{driver}' is not supported.");
                    return null;
            }
        }
    }
}
