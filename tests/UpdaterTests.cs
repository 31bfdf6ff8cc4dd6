/*
 * Saves every initial dataset of the updater through the Filesystem database and checks that its
 * ids come back. Also checks that CrashReporter appends an unhandled exception to crash.log.
 */
using System.IO;
using System.Reflection;
using Shared;
using Shared.Database;
using Updater;
using Updater.Datasets;
using Xunit;
using Record = Shared.Database.Record;

namespace Tests;

public class UpdaterTests
{
    [Fact]
    public async Task EveryDatasetIsSavedAndLoadedBack()
    {
        await TempDatabase.Start();
        List<IInitialDataset> datasets = [new A_Funktionen(), new A_HerstellerModell(), new D_Baureihen(), new E_Arbeitsschritte(), new E_Material()];
        foreach (var dataset in datasets)
        {
            var records = dataset.GetDataset();
            Assert.NotEmpty(records);
            foreach (var record in records)
                await Database.SaveRecord(new Record(dataset.GetRecordType(), record.Id).SetValues(record));
            // Distinct is needed because records with the same id write the same file, so the
            // stored keys are the distinct ids.
            Assert.Equal(records.Select(r => r.Id).Distinct().Order(), (await Database.LoadRecords(dataset.GetRecordType())).Keys.Order());
        }
    }

    [Fact]
    public void UnhandledExceptionIsWrittenToTheCrashLog()
    {
        File.Delete(CrashReporter.LogFile);
        CrashReporter.Initialize();
        // The handler registered by Initialize is read from the non-public static
        // UnhandledException field of AppContext and called directly, so the test process is not
        // brought down.
        var handler = (UnhandledExceptionEventHandler)typeof(AppContext)
            .GetField("UnhandledException", BindingFlags.Static | BindingFlags.NonPublic)!.GetValue(null)!;
        handler(AppDomain.CurrentDomain, new UnhandledExceptionEventArgs(new InvalidOperationException("Absturz"), false));
        Assert.Contains("Absturz", File.ReadAllText(CrashReporter.LogFile));
    }
}
