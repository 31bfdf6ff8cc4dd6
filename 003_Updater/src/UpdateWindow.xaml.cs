/*
 * Drives the updater window. On load it waits until no other executable from its folder is
 * running, takes the local version from the assembly or, in dev mode, from the ini file, and reads
 * a remote version list for the local major version. If a newer version is chosen, the zip is
 * downloaded, extracted and copied over the install folder, and a new Updater.exe replaces the
 * running one through a delayed cmd command. Otherwise each configured application's database is
 * upgraded by version-named IUpgrade classes, and predefined datasets are imported. Progress goes
 * through LogMessage.
 */
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Reflection;
using System.Security;
using System.Threading.Tasks;
using System.Windows;
using Shared;
using Shared.Database;
using Shared.Settings;
using Shared.Views.ApplicationLoader;
using Microsoft.Win32;
using Updater.Upgrades;

namespace Updater;

/// <summary>
/// Interaction logic for UpdateWindow.xaml
/// </summary>
public partial class UpdateWindow : Window, IApplicationLogger
{
    /// <summary>
    /// Assigned in OnLoad before Upgrade runs; ExecuteUpgrade compares the stored database version
    /// against it.
    /// </summary>
    Version? _localVersion;
    /// <summary>
    /// Evaluated on every access rather than cached.
    /// </summary>
    static string UpdateUrl => IniParser.GetString("UpdateUrl", "https://deploy.example/uploads", "General_Updater");
    /// <summary>
    /// Replaced by each InitNamespace call; ExecuteUpgrade shuts the current instance down when it
    /// is done with a namespace.
    /// </summary>
    private Database _db;

    public UpdateWindow()
    {
        InitializeComponent();
        // OnLoad starts only after the window has loaded, so its message boxes can use this window
        // as owner and LogMessage can write into LoggerBox.
        Loaded += async (_, _) => await OnLoad();
    }

    /// <summary>
    /// Implements IApplicationLogger; Database.Initialize, Database.Shutdown and the upgrade
    /// classes receive this window to report progress.
    /// </summary>
    public void LogMessage(string message)
    {
        LoggerBox.AppendText(message + Environment.NewLine);
        LoggerBox.ScrollToEnd();
        Console.WriteLine(message);
    }

    /// <summary>
    /// Collects every .exe in the updater's own folder, except one whose name matches the
    /// updater's, and reports whether any of them is running from exactly that path. OnLoad loops
    /// on this until it returns false or the user gives up.
    /// </summary>
    public bool AreAnyProcessesRunning()
    {
        var patchFolder = AppDomain.CurrentDomain.BaseDirectory;

        // Name des eigenen Updaters (ohne .exe)
        var updaterExeName = Path.GetFileNameWithoutExtension(Process.GetCurrentProcess().MainModule!.FileName);

        var otherExecutables = Directory.GetFiles(patchFolder, "*.exe")
            .Where(exe => !Path.GetFileNameWithoutExtension(exe)
                .Equals(updaterExeName, StringComparison.OrdinalIgnoreCase))
            .ToArray();

        var result = otherExecutables
            .Where(IsProcessRunning)
            .Select(Path.GetFileName)
            .ToArray();

        return result.Length > 0;
    }

    /// <summary>
    /// Looks up processes by base name, then compares full main-module paths, so a same-named
    /// program started from another folder does not count. Processes whose MainModule cannot be
    /// read are skipped. The finally block disposes every Process object, including the matching
    /// one, before true is returned.
    /// </summary>
    bool IsProcessRunning(string exePath)
    {
        var baseName = Path.GetFileNameWithoutExtension(exePath);
        var target = Path.GetFullPath(exePath);

        foreach (var p in Process.GetProcessesByName(baseName))
        {
            try
            {
                if (p.MainModule?.FileName.Equals(target, StringComparison.OrdinalIgnoreCase) == true)
                {
                    return true;
                }
            }
            catch
            {
                // Kein Zugriff auf MainModule
                continue;
            }
            finally
            {
                p.Dispose();
            }
        }

        return false;
    }

    private async Task OnLoad()
    {
        // Checked again after each Yes, so the loop ends only when the other executables have
        // exited or the user answers No.
        while (AreAnyProcessesRunning())
        {
            if (MessageBox.Show(this, "Es wird noch mindestens eine Instanz ausgeführt.\nDiese muss beendet werden bevor fortgesetzt werden kann!\n\nErneut probieren?", "Problem", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
            {
                Application.Current.Shutdown();
                return;
            }
        }
        
        // Taken from this assembly's informational version; in dev mode, a non-empty Version key
        // in the ini file overrides it below.
        _localVersion = Database.ParseSimple(Assembly.GetExecutingAssembly().GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion);

        // Loads the Updater ini before the Dev, Version and UpdateToVersion keys are read.
        IniParser.Init("Updater");

        if (IniParser.GetBool("Dev", false) && IniParser.GetString("Version", "") != "")
        {
            _localVersion = Database.ParseSimple(IniParser.GetString("Version", ""));
        }

        // Dev mode offers three separate prompts: run the single upgrade class for
        // UpdateToVersion, import datasets, and quit. Both database steps first initialise the
        // Betriebswerk namespace. Answering No to quitting continues into the normal update check.
        if (IniParser.GetBool("Dev", false))
        {
            var version = Database.ParseSimple(IniParser.GetString("UpdateToVersion", ""));
            if (MessageBox.Show(this, $"Update nach {version} ausführen?", "Dev-Mode", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                await InitNamespace("Betriebswerk");
                await TryRunUpgrade(version);
            }

            if (MessageBox.Show(this, "Datsets importieren", "Dev-Mode", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                await InitNamespace("Betriebswerk");
                await ImportDatasets();
            }

            if (MessageBox.Show(this, "Updater beenden?", "Dev-Mode", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                Application.Current.Shutdown();
                return;
            }
        }

        Title = $"Updater {_localVersion}";

        // One list exists per major version: a local 0.70.3 requests v0.txt below the update URL.
        var url = $"{UpdateUrl}/v{_localVersion.Major}.txt";

        try
        {
            using var client = new HttpClient();

            LogMessage("Local Version: " + _localVersion);
            var txt = await client.GetStringAsync(url);
            
            // Versionsliste sammeln
            var versions = new List<Version>();
            // Both CRLF and LF line endings are accepted. Empty lines are dropped by the split,
            // and whitespace-only lines are dropped by Trim plus the emptiness check.
            foreach (var raw in txt.Split(["\r\n", "\n"], StringSplitOptions.RemoveEmptyEntries))
            {
                var line = raw.Trim();
                if (string.IsNullOrEmpty(line)) continue;
                var v = Database.ParseSimple(line); // akzeptiert 0.71.0
                versions.Add(v);
                LogMessage($"Available: {v}");
            }
            versions.Sort();

            Version? next = null;

            // Takes the highest listed version with the same major and minor; it becomes the
            // target only if it is above the local version. Example: local 0.70.1 with 0.70.0,
            // 0.70.2 and 0.71.0 listed yields 0.70.2.
            var sameMinorNewerPatch = versions
                .Where(v => v.Major == _localVersion.Major && v.Minor == _localVersion.Minor)
                .OrderByDescending(v => v)
                .FirstOrDefault();

            if (sameMinorNewerPatch is not null && sameMinorNewerPatch > _localVersion)
            {
                // Neueren Patch vorhanden → dieser hat Vorrang
                next = sameMinorNewerPatch;
                LogMessage($"Neuerer Patch für Minor {_localVersion.Major}.{_localVersion.Minor} gefunden: {next}");
            }
            else
            {
                // Keine neuere Patch vorhanden → nächste Minor holen (0.Y.0 mit Y > localMinor),
                // z.B. Lokal 0.70.x → nächste wäre 0.71.0
                var nextMinorFirst = versions
                    .Where(v => v.Major == _localVersion.Major && v.Minor > _localVersion.Minor)
                    .OrderBy(v => v.Minor)
                    .ThenByDescending(v => v.Build)
                    .FirstOrDefault();

                // Without a newer patch, the smallest higher minor is chosen, and within it the
                // highest build. Example: local 0.70.2 with 0.71.0, 0.71.1 and 0.72.0 listed gives
                // 0.71.1, so minors are stepped one at a time.
                if (nextMinorFirst is not null)
                {
                    next = nextMinorFirst;
                    LogMessage($"Nächste Minor-Version gefunden: {next}");
                }
            }

            // Database upgrades run only in the else branch, when no newer version is listed; this
            // method does not start them after a download.
            if (next is not null)
            {
                LogMessage("Remote Version: " + next);
                if (MessageBox.Show(this, $"Neuste Version: {next}\nLokale Version: {_localVersion}\n\nUpdate durchführen?", "Abfrage", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    LogMessage(next + " > " + _localVersion + " - Download update");

                    await DownloadUpdate(next);
                }
            }
            else
            {
                LogMessage("No newer remote updater available");
                // kein neuer Updater da → direkt lokale Patches ausführen
                await Upgrade();
            }

            // Enabled on both the success path and the failure path, so the user can close the
            // window after reading the log.
            BeendenBtn.IsEnabled = true;
            return;
        }
        catch (Exception ex)
        {
            LogMessage(ex.Message + ex.StackTrace);
            BeendenBtn.IsEnabled = true;
        }
    }

    private void Beenden_Click(object sender, RoutedEventArgs e)
    {
        Application.Current.Shutdown();
    }

    /// <summary>
    /// Downloads v{version}.zip into the temp folder, extracts it into a freshly emptied staging
    /// folder and copies everything except Updater.exe over the install directory. If the package
    /// has an Updater.exe, it is handed to ReplaceSelfAndRelaunch. Exceptions raised inside the try
    /// block are shown in an error box instead of reaching OnLoad.
    /// </summary>
    private async Task DownloadUpdate(Version version)
    {
        var installDir = AppDomain.CurrentDomain.BaseDirectory;
        
        var updatefile = Path.Combine(Path.GetTempPath(), "ESTWUpdate.zip");
        var staging = Path.Combine(Path.GetTempPath(), "ESTWUpdate");
        // Emptied first because ZipFile.ExtractToDirectory throws when a target file already
        // exists.
        if (Directory.Exists(staging))
        {
            Directory.Delete(staging, true);
            LogMessage("Old Update deleted");
        }
        
        Directory.CreateDirectory(staging);

        try
        {
            var url = $"{UpdateUrl}/v{version}.zip";
            LogMessage("Download Update from "+url);
            await DownloadFile(url, updatefile); 
            LogMessage("Update downloaded");
            
            ZipFile.ExtractToDirectory(updatefile, staging);
            // Only the zip is deleted; the staging folder stays, because it holds the new
            // Updater.exe used below.
            File.Delete(updatefile);
            LogMessage("Update Extracted");
            
            // Updater.exe is skipped here because the running executable file is locked; it is
            // swapped after this process exits.
            CopyTree(staging, installDir, "Updater.exe");
            LogMessage("Upgraded old installation");
            
            var newUpdater = Path.Combine(staging, "Updater.exe");
            var currentUpdater = Process.GetCurrentProcess().MainModule!.FileName; // Pfad zur aktuell laufenden Updater.exe
            LogMessage("newUpdater: " + newUpdater);
            LogMessage("currentUpdater: " + currentUpdater);
            
            // Writes the reached version to the Version key, which OnLoad uses as the local
            // version on the next dev-mode start.
            if (IniParser.GetBool("Dev", false))
            {
                IniParser.SetValue("Version", version,"");
                IniParser.SaveIniFile();
            }

            if (File.Exists(newUpdater))
            {
                LogMessage("Update the Updater");
                // Copied beside the running executable under another name; the cmd move then
                // overwrites the original once it is no longer locked.
                var tempUpdaterNew = Path.Combine(Path.GetDirectoryName(currentUpdater)!, "Updater.new.exe");

                // Neues Updater.exe in den finalen (aktuellen) Pfad legen, aber mit anderem Namen
                File.Copy(newUpdater, tempUpdaterNew, true);

                // Selbstersetzen & neu starten
                ReplaceSelfAndRelaunch(tempUpdaterNew, currentUpdater);
                return;
            }
        }
        catch (Exception exception)
        {
            MessageBox.Show(this, exception.Message, "Fehler", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }

    // ---- Hilfsroutinen ----

    private static async Task DownloadFile(string url, string toPath)
    {
        using var http = new HttpClient();
        // ResponseHeadersRead lets the body stream straight into the file instead of being
        // buffered in memory. EnsureSuccessStatusCode throws on a failing status before the file
        // is created.
        using var resp = await http.GetAsync(url, HttpCompletionOption.ResponseHeadersRead);
        resp.EnsureSuccessStatusCode();
        await using var fs = File.Create(toPath);
        await resp.Content.CopyToAsync(fs);
    }

    /// <summary>
    /// Recreates every subdirectory of src under dst, then copies each file to the same relative
    /// path. Any file at any depth whose name matches excludeFileName, ignoring case, is skipped.
    /// </summary>
    private static void CopyTree(string src, string dst, string? excludeFileName = null)
    {
        foreach (var dir in Directory.GetDirectories(src, "*", SearchOption.AllDirectories))
        {
            var rel = Path.GetRelativePath(src, dir);
            Directory.CreateDirectory(Path.Combine(dst, rel));
        }

        foreach (var file in Directory.GetFiles(src, "*", SearchOption.AllDirectories))
        {
            var rel = Path.GetRelativePath(src, file);
            var dest = Path.Combine(dst, rel);
            Directory.CreateDirectory(Path.GetDirectoryName(dest)!);
            
            // Skip Updater.exe if it's to be eploye via replace
            if (!string.IsNullOrEmpty(excludeFileName) &&
                string.Equals(Path.GetFileName(file), excludeFileName, StringComparison.OrdinalIgnoreCase))
            {
                continue;
            }
            
            if (File.Exists(dest))
            {
                try
                {
                    // Replace moves the staged file over the existing one, so it leaves staging;
                    // if Replace throws, an overwriting copy is used instead.
                    File.Replace(file, dest, null, true);
                }
                catch
                {
                    File.Copy(file, dest, true);
                }
            }
            else
            {
                File.Copy(file, dest, true);
            }
        }
    }

    /// <summary>
    /// Starts a hidden cmd.exe that waits one second, moves the new executable over the current one
    /// and starts it with the original arguments. Each forwarded argument has its quotes removed
    /// and is wrapped in quotes, so arguments a and b c become "a" "b c".
    /// </summary>
    private static void ReplaceSelfAndRelaunch(string newExePath, string currentExePath)
    {
        // Argumente aus aktuellem Prozess weiterreichen
        var args = Environment.GetCommandLineArgs();
        string forwardArgs = "";
        if (args.Length > 1)
        {
            forwardArgs = string.Join(" ", args.Skip(1).Select(arg =>
                $"\"{arg.Replace("\"", "")}\""));
        }

        // Alles als EINE Zeile bauen: erst Move, dann Start
        var cmdLine =
            $"/C timeout /T 1 /NOBREAK >nul & " +
            $"move /Y \"{newExePath}\" \"{currentExePath}\" & " +
            $"start \"\" \"{currentExePath}\" {EscapeCmdArgs(forwardArgs)}";

        Process.Start(new ProcessStartInfo
        {
            FileName = "cmd.exe",
            Arguments = cmdLine,
            CreateNoWindow = true,
            UseShellExecute = false,
            WindowStyle = ProcessWindowStyle.Hidden
        });

        // Ends the process at once, so the executable is no longer in use when the move runs after
        // the one-second wait.
        Environment.Exit(0);
    }

    private static string EscapeCmdArgs(string s)
        => string.IsNullOrWhiteSpace(s) ? "" : s; // bereits als String gebaut; hier kein weiteres Escaping nötig
    
    /// <summary>
    /// Datenbank-Upgrades für alle konfigurierten Anwendungen ausführen.
    /// </summary>
    private async Task Upgrade()
    {
        IniParser.Init("Updater");

        // Every ini section containing General_, other than General_Updater, names one
        // application; a section General_Abc yields Abc. Each one is upgraded in the order
        // GetSections returns them.
        var apps = new List<string>();
        var pre = "General_";
        foreach (var sec in IniParser.GetSections())
        {
            if (sec.IndexOf(pre, StringComparison.Ordinal) >= 0 && sec != "General_Updater")
                apps.Add(sec.Replace(pre, ""));
        }

        foreach (var app in apps)
            await ExecuteUpgrade(app);
    }

    /// <summary>
    /// Each caller runs this before its Database calls for that namespace.
    /// </summary>
    private async Task InitNamespace(string namespaceName)
    {
        IniParser.Init(namespaceName);
        _db = new Database();
        await _db.Initialize(this);
    }

    /// <summary>
    /// Acts only when the stored database version is below the updater's version. It asks for
    /// confirmation, makes a backup, runs the upgrade classes in range in ascending order, sets the
    /// local version and reimports datasets. With no classes in range, the prompt and backup are
    /// skipped, but the version is still set and datasets are imported. Declining shuts the
    /// database down and leaves the version unchanged.
    /// </summary>
    private async Task ExecuteUpgrade(string namespaceName)
    {
        await InitNamespace(namespaceName);

        var databaseVersion = await Database.GetVersion();
        LogMessage("Database Version: " + databaseVersion);
        if (databaseVersion < _localVersion)
        {
            // Lower bound excluded, upper bound included: from 0.70.0 to 0.72.1, with classes
            // v0_70_0, v0_71_0 and v0_72_1, this selects 0.71.0 and 0.72.1.
            var versions = EnumerateMinorRange(databaseVersion, _localVersion, includeFrom:false, includeTo:true);
            if (versions.Count > 0)
            {
                LogMessage($"Datebase is {versions.Count} Update behind");
                
                if (MessageBox.Show(this, $"Datenbank upgrade für '{namespaceName}' von {databaseVersion} nach {_localVersion} durchführen?", "Abfrage", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                {
                    await _db.Shutdown(this);
                    return;
                }
                
                LogMessage("Created Backup for " + databaseVersion);
                await Database.CreateBackup(databaseVersion);

                LogMessage("Execute upgrade from " + databaseVersion + " to " + _localVersion);
                // Each TryRunUpgrade sets the database version to its own step, so an exception
                // midway leaves the version at the last completed step.
                foreach (var v in versions)
                    await TryRunUpgrade(v);

                LogMessage("Upgrade completed");
            }

            LogMessage($"USet Database version to {_localVersion}");
            await Database.SetVersion(_localVersion);
            
            await ImportDatasets();
        }

        await _db.Shutdown(this);

    }

    /// <summary>
    /// Scans all loaded assemblies for concrete classes in namespaces starting with
    /// Updater.Datasets that implement IInitialDataset, comparing the interface by full name.
    /// Assemblies that cannot load all of their types still contribute the ones that loaded.
    /// </summary>
    private async Task ImportDatasets()
    {
        var allDatasetTypes = AppDomain.CurrentDomain.GetAssemblies()
            .SelectMany(a =>
            {
                try { return a.GetTypes(); }
                catch (ReflectionTypeLoadException ex) { return ex.Types.Where(t => t != null)!; }
            })
            .Where(t => t is not null
                        && t.IsClass && !t.IsAbstract
                        && t.Namespace != null
                        && t.Namespace.StartsWith("Updater.Datasets", StringComparison.Ordinal)
                        && t.GetInterfaces().Any(i => i.FullName == typeof(IInitialDataset).FullName));

        foreach (var type in allDatasetTypes)
        {
            await RunDatasetImport(type.FullName);
        }
    }

    /// <summary>
    /// Creates the dataset class and calls GetDataset and GetRecordType by reflection, then upserts
    /// each record by Id. New ids are inserted with IsPreDefined set to true. Existing records get
    /// every cell of the dataset record written over them and keep their other cells.
    /// </summary>
    private async Task RunDatasetImport(string fullname)
    {
        LogMessage("Lade Dataset "+fullname);
        var type = Type.GetType(fullname)!;
        var instance = Activator.CreateInstance(type)!;
        
        var datasets = (List<Record>) type.GetMethod("GetDataset")!.Invoke(instance, null);
        var recordType = (string) type.GetMethod("GetRecordType")!.Invoke(instance, null);

        int insert = 0;
        int update = 0;
        
        foreach (var record in datasets)
        {
            var loadRecord = await Database.LoadRecord(recordType, record.Id, true);
            if (loadRecord == null)
            {
                loadRecord = new Record(recordType, record.Id);
                loadRecord.SetValues(record);
                loadRecord.SetValue("IsPreDefined", true);
                await Database.SaveRecord(loadRecord);
                insert++;
                continue;
            }
            
            foreach (var cell in record.Values) 
                loadRecord.SetValue(cell);
            
            await Database.SaveRecord(loadRecord);
            update++;
        }
        
        LogMessage($"Imported {insert+update} Datsets! (Insert: {insert}, Update: {update})");
    }

    /// <summary>
    /// Gathers the version of every class in this assembly that has an interface named IUpgrade.
    /// The class name is passed to ParseSimple with underscores turned into dots, so v0_71_0
    /// becomes v0.71.0. Versions inside the bounds selected by the two flags are kept and returned
    /// in ascending order.
    /// </summary>
    static List<Version> EnumerateMinorRange(Version from, Version to, bool includeFrom = false, bool includeTo = true)
    {
        var allVersions = new List<Version>();
        
        foreach (var t in Assembly.GetExecutingAssembly().GetTypes().Where(t => t.GetInterface("IUpgrade") != null).ToList())
        {
            var version = Database.ParseSimple(t.Name.Replace("_", "."));
            if ((includeFrom ? version >= from : version > from) && (includeTo ? version <= to : version < to)) 
                allVersions.Add(version);
        }
        
        allVersions.Sort();
        
        return allVersions;
    }

    /// <summary>
    /// Turns a version into a class name, for example 0.71.0 into Updater.Upgrades.v0_71_0. The
    /// class is looked up with Type.GetType, then in every loaded assembly, and its Upgrade is run
    /// with this window. The database version is set only after Upgrade completes; if no class is
    /// found, the method logs this and returns false.
    /// </summary>
    public async Task<bool> TryRunUpgrade(Version version)
    {
        var typeName = "Updater.Upgrades.v" + version.ToString().Replace(".", "_");
        LogMessage("Try to execute Upgrade File"+typeName);
        var patchType = Type.GetType(typeName, false, false)
                        ?? AppDomain.CurrentDomain.GetAssemblies()
                            .Select(a => a.GetType(typeName, false, false))
                            .FirstOrDefault(t => t != null);

        if (patchType is not null)
        {
            LogMessage($"Execute Upgrade to {version}");
            await (Activator.CreateInstance(patchType) as IUpgrade)!.Upgrade(this);

            LogMessage($"Upgraded Database to {version}");
            await Database.SetVersion(version); // DB-Version auf den Patch setzen
            return true;
        }
        else
        {
            LogMessage($"No upgrade executed for {version}");
            return false;
        }
    }
}
