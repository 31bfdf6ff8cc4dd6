/*
 * Runs the database layer end to end through the Filesystem driver in a fresh temp folder, and
 * checks the settings file round trip. Database and IniParser keep static state, so the assembly
 * attribute turns off parallel runs and each test calls IniParser.Init before using them.
 */
using System.IO;
using Shared.Database;
using Shared.Database.Driver;
using Shared.Settings;
using Shared.Views.ApplicationLoader;
using Xunit;
using Record = Shared.Database.Record;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests;

public class Logger : IApplicationLogger
{
    public void LogMessage(string message) => Console.WriteLine(message);
}

/// <summary>
/// Points the Filesystem driver at a new temp folder and starts it through Database.
/// </summary>
public static class TempDatabase
{
    public static async Task<string> Start()
    {
        var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        // Init clears all sections, so nothing from an earlier test carries over; the values below
        // land in General_Test, the section the driver reads.
        IniParser.Init("Test");
        IniParser.SetValue("DatabaseDriver", "Filesystem");
        IniParser.SetValue("DatabasePath", folder);
        IniParser.SetValue("Instance", "Default");
        // The driver is held in a static field, so each Start replaces it for every later static
        // Database call.
        await new Database().Initialize(new Logger());
        return folder;
    }
}

public class SharedDatabaseTests
{
    [Fact]
    public void DriverIsPickedByName()
    {
        Assert.IsType<Shared.Database.Driver.Filesystem.Filesystem>(Helper.GetDriverInstance("Filesystem"));
        Assert.IsType<Shared.Database.Driver.InMemoryFilesystem.InMemoryFilesystem>(Helper.GetDriverInstance("InMemoryFilesystem"));
        // An unknown name gives null, which Initialize turns into an exception.
        Assert.Null(Helper.GetDriverInstance("Unknown"));
    }

    [Fact]
    public async Task InitializeNamesAnUnsupportedDriver()
    {
        IniParser.Init("Test");
        // This name is not accepted by the driver lookup, so Initialize throws, and the message
        // quotes the name from the settings.
        IniParser.SetValue("DatabaseDriver", "Filesytem");
        var error = await Assert.ThrowsAsync<Exception>(() => new Database().Initialize(new Logger()));
        Assert.Contains("'Filesytem' wird nicht unterstützt", error.Message);
    }

    [Fact]
    public void ParseSimpleReadsVersionsAndUpgradeNames()
    {
        Assert.Equal(new Version(0, 71, 0), Database.ParseSimple("0.71.0+abc"));
        // The underscore form is turned into dots first; ParseSimple strips the leading 'v' before
        // parsing.
        Assert.Equal(new Version(0, 71, 0), Database.ParseSimple("v0_71_0".Replace("_", ".")));
        Assert.Null(Database.ParseSimple(null));
        Assert.Null(Database.ParseSimple("x"));
    }

    [Fact]
    public async Task RecordsAreSavedAndLoadedThroughTheFilesystemDriver()
    {
        var folder = await TempDatabase.Start();
        await Database.SaveRecord(new Record("Lok", "7_1").SetValue("Name", "V100"));
        // "17_1" is saved so the parent check below can show that parent "7" does not match it.
        await Database.SaveRecord(new Record("Lok", "17_1"));
        // Passing a Record stores a relation cell holding G1 with target type Gruppe; saving G1
        // afterwards is enough, because the relation is loaded only when it is read.
        await Database.SaveRecord(new Record("Lok", "8_1").SetValue("Gruppe", new Record("Gruppe", "G1")));
        await Database.SaveRecord(new Record("Gruppe", "G1").SetValue("Name", "Diesel"));
        // An empty id makes SaveRecord ask for the next Gruppe id; the only file there is "G1",
        // which counts as 0, so the id becomes "1".
        var added = new Record("Gruppe", "");
        await Database.SaveRecord(added);

        Assert.Equal("V100", (await Database.LoadRecord("Lok", "7_1"))!.GetTextValue("Name", ""));
        Assert.Equal(["17_1", "7_1", "8_1"], (await Database.LoadRecords("Lok")).Keys.Order());
        Assert.Equal(["7_1"], (await Database.LoadRecords("Lok", "7")).Keys);
        Assert.Equal("1", added.Id);
        Assert.Equal("Diesel", (await Database.LoadRecord("Lok", "8_1"))!.GetRelationValue("Gruppe")!.GetTextValue("Name", ""));
        // Silent suppresses the not-found line on the console.
        Assert.Null(await Database.LoadRecord("Lok", "9", true));
        Assert.True(File.Exists(Path.Combine(folder, "Default", "Lok", "7_1")));
    }

    [Fact]
    public async Task DriverDeletesVersionsBacksUpAndRestores()
    {
        var folder = await TempDatabase.Start();
        var driver = Helper.GetDriverInstance("Filesystem")!;
        await Database.SaveRecord(new Record("Lok", "1"));
        await Database.SetVersion(new Version(0, 70, 0));
        // The zip Default_0.70.0.zip now holds Lok/1 and the version file with 0.70.0.
        await Database.CreateBackup(new Version(0, 70, 0));

        Assert.True(await driver.DeleteRecord("Lok", "1"));
        Assert.False(await driver.DeleteRecord("Lok", "1"));
        // No Gruppe folder exists in this fresh database, so the next id is 1.
        Assert.Equal(1, await driver.GetNextId("Gruppe"));
        await Database.SetVersion(new Version(0, 71, 0));
        Assert.Equal(new Version(0, 71, 0), await Database.GetVersion());

        // Lok/1 was deleted above, so finding it again proves the folder came from the old zip.
        Assert.True(await driver.RestoreBackup("0.71.0", "0.70.0"));
        Assert.Equal(new Version(0, 70, 0), await Database.GetVersion());
        Assert.True(await driver.RecordExists("Lok", "1"));
        // The restore backed up the state it replaced under the current version.
        Assert.True(File.Exists(Path.Combine(folder, "Default_0.71.0.zip")));
        Assert.False(await driver.RestoreBackup("0.71.0", "0.1.0"));

        await driver.AddInstances("Second");
        // Backups are zip files rather than folders, so only the two instance folders are listed.
        Assert.Equal(["Default", "Second"], (await driver.GetInstances()).Order());
    }

    [Fact]
    public void SettingsAreSavedAndReadBackPerSection()
    {
        var file = IniParser.FilePath;
        // The real settings.ini beside the tests is kept and put back, because SaveIniFile
        // overwrites it.
        var kept = File.Exists(file) ? File.ReadAllText(file) : null;
        try
        {
            IniParser.Init("Betriebswerk");
            IniParser.SetValue("Port", 5);
            IniParser.SetValue("Dev", true, "General");
            IniParser.SaveIniFile();
            IniParser.Init("Updater");
            Assert.Equal(5, IniParser.GetInt("Port", 0, "General_Betriebswerk"));
            Assert.True(IniParser.GetBool("Dev", false, "General"));
            // Under the name Updater, the default section is General_Updater, which has no Port,
            // so the default "x" is returned.
            Assert.Equal("x", IniParser.GetString("Port", "x"));
            Assert.Contains("General_Betriebswerk", IniParser.GetSections());
        }
        finally
        {
            if (kept == null) File.Delete(file); else File.WriteAllText(file, kept);
        }
    }
}
