/*
 * Keeps each record as one file DatabasePath/Instance/<type>/<id> holding its content. The
 * instance folder also holds the file "version"; every other folder in DatabasePath is an
 * instance, and a backup is the zip DatabasePath/<Instance>_<version>.zip.
 */
using Shared.Settings;
using Shared.Views.ApplicationLoader;
using System.IO;
using System.IO.Compression;
using System.Windows.Controls;

namespace Shared.Database.Driver.Filesystem
{
    public class Filesystem : IDatabaseDriver
    {
        /// <summary>
        /// A missing DatabasePath key in the program's own settings section falls back to the
        /// folder that holds the running program.
        /// </summary>
        public static string GetDatabasePath()
        {
            return IniParser.GetString("DatabasePath", AppDomain.CurrentDomain.BaseDirectory);
        }

        /// <summary>
        /// If Instance is unset, Path.Combine with an empty second part returns the database path
        /// itself, so type folders then sit directly in DatabasePath.
        /// </summary>
        public string GetInstanceDir()
        {
            return Path.Combine(GetDatabasePath(), IniParser.GetString("Instance"));
        }

        private string GetTypeFolder(string typ)
        {
            return Path.Combine(GetInstanceDir(), typ);
        }

        /// <summary>
        /// The id is used unchanged as the file name, so an id such as "7_1" becomes the file
        /// Lok/7_1.
        /// </summary>
        private string GetRecordFile(string typ, string recordId)
        {
            return Path.Combine(GetTypeFolder(typ), recordId);
        }

        private string GetBackupFile(string version)
        {
            // Backups lie beside the instance folders, not inside one, so zipping an instance
            // never takes in older backups and deleting it on restore leaves them in place.
            return Path.Combine(GetDatabasePath(), $"{IniParser.GetString("Instance")}_{version}.zip");
        }

        public Task Init(IApplicationLogger logger)
        {
            // CreateDirectory also makes any missing parent folders and does nothing when the
            // folder is already there.
            Directory.CreateDirectory(GetInstanceDir());
            logger.LogMessage("Datenbank im Ordner " + GetInstanceDir());
            return Task.CompletedTask;
        }

        public Task Shutdown(IApplicationLogger logger)
        {
            return Task.CompletedTask;
        }

        public async Task<string?> GetRecord(string typ, string recordId)
        {
            var file = GetRecordFile(typ, recordId);
            // A missing file gives null, which Database.LoadRecord reports as a record that was
            // not found.
            return File.Exists(file) ? await File.ReadAllTextAsync(file) : null;
        }

        public Task<bool> RecordExists(string typ, string recordId)
        {
            return Task.FromResult(File.Exists(GetRecordFile(typ, recordId)));
        }

        public async Task<bool> WriteRecord(string typ, string recordId, string content)
        {
            // The type folder is made on the first write of that type.
            Directory.CreateDirectory(GetTypeFolder(typ));
            await File.WriteAllTextAsync(GetRecordFile(typ, recordId), content);
            return true;
        }

        public Task<bool> DeleteRecord(string typ, string recordId)
        {
            var file = GetRecordFile(typ, recordId);
            // False tells the caller there was no such record.
            if (!File.Exists(file)) return Task.FromResult(false);
            File.Delete(file);
            return Task.FromResult(true);
        }

        /// <summary>
        /// With a parent, only the records whose id starts with parent + "_" are loaded.
        /// </summary>
        public async Task<Dictionary<string, string>?> LoadRecords(string typ, string parent = "")
        {
            Dictionary<string, string> records = new();
            var folder = GetTypeFolder(typ);
            // A type that was never written gives an empty dictionary, not null.
            if (!Directory.Exists(folder)) return records;
            foreach (var file in Directory.GetFiles(folder))
            {
                // The underscore is part of the match: parent "7" takes "7_1" but neither "17_1"
                // nor a plain "7".
                if (parent == "" || Path.GetFileName(file).StartsWith(parent + "_"))
                    records[Path.GetFileName(file)] = await File.ReadAllTextAsync(file);
            }
            return records;
        }

        /// <summary>
        /// One more than the highest numeric id of the type, 1 for a type without one.
        /// </summary>
        public Task<int> GetNextId(string typ)
        {
            var folder = GetTypeFolder(typ);
            // Names that are not whole numbers count as 0: files "3", "12" and "7_1" give 12 + 1 =
            // 13, and "7_1" alone gives 0 + 1 = 1.
            var ids = Directory.Exists(folder) ? Directory.GetFiles(folder).Select(file => int.TryParse(Path.GetFileName(file), out var number) ? number : 0) : [];
            return Task.FromResult(ids.DefaultIfEmpty(0).Max() + 1);
        }

        public async Task<bool> SetVersion(string version)
        {
            Directory.CreateDirectory(GetInstanceDir());
            // The version file sits inside the instance folder, so each backup zip holds it and a
            // restore brings back the old version with the records.
            await File.WriteAllTextAsync(Path.Combine(GetInstanceDir(), "version"), version);
            return true;
        }

        public async Task<string?> GetVersion()
        {
            var file = Path.Combine(GetInstanceDir(), "version");
            return File.Exists(file) ? await File.ReadAllTextAsync(file) : null;
        }

        public void AddSettingsForm(ISettingsManager manager, StackPanel stackPanel)
        {
            AddTheSettingsForm(stackPanel);
        }

        /// <summary>
        /// One text box for each setting this driver reads; a change is kept in the program's
        /// section until the settings are saved.
        /// </summary>
        public static void AddTheSettingsForm(StackPanel stackPanel)
        {
            foreach (var key in new[] { "DatabasePath", "Instance" })
            {
                TextBox textBox = new() { Text = IniParser.GetString(key) };
                // Each keystroke goes only into the in-memory settings; the file changes when
                // SaveIniFile runs.
                textBox.TextChanged += (_, _) => IniParser.SetValue(key, textBox.Text);
                stackPanel.Children.Add(new Label { Content = key });
                stackPanel.Children.Add(textBox);
            }
        }

        public Task<List<string>> GetInstances()
        {
            // The folder is created first so that listing a database path that does not exist yet
            // gives an empty list instead of throwing.
            Directory.CreateDirectory(GetDatabasePath());
            return Task.FromResult(Directory.GetDirectories(GetDatabasePath()).Select(folder => Path.GetFileName(folder)).ToList());
        }

        public Task<bool> AddInstances(string name)
        {
            Directory.CreateDirectory(Path.Combine(GetDatabasePath(), name));
            return Task.FromResult(true);
        }

        public Task<bool> CreateBackup(string version)
        {
            // CreateFromDirectory throws when the zip already exists, so an older backup of the
            // same version is deleted first; File.Delete does nothing when there is no file.
            File.Delete(GetBackupFile(version));
            ZipFile.CreateFromDirectory(GetInstanceDir(), GetBackupFile(version));
            return Task.FromResult(true);
        }

        /// <summary>
        /// Backs up the instance as currentVersion, then puts the backup of oldVersion in its place.
        /// </summary>
        public async Task<bool> RestoreBackup(string currentVersion, string oldVersion)
        {
            // Without the old backup, nothing is changed and false is returned.
            if (!File.Exists(GetBackupFile(oldVersion))) return false;
            await CreateBackup(currentVersion);
            // The current state is zipped before the folder is removed, then ExtractToDirectory
            // creates the folder again from the old zip.
            Directory.Delete(GetInstanceDir(), true);
            ZipFile.ExtractToDirectory(GetBackupFile(oldVersion), GetInstanceDir());
            return true;
        }
    }
}
