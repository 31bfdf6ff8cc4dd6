/*
 * The contract every storage backend meets. Database keeps one driver chosen at startup and
 * forwards the record, version and backup calls to it, so its static members only work after
 * Initialize has run. Content is opaque text to the driver; Record turns it into cells.
 */
using Shared.Views.ApplicationLoader;
using System.Windows.Controls;

namespace Shared.Database.Driver
{
    /// <summary>
    /// Storage of records as text content by type and id, plus the database version, instances and backups.
    /// </summary>
    public interface IDatabaseDriver
    {
        Task Init(IApplicationLogger logger);
        Task Shutdown(IApplicationLogger logger);
        Task<string?> GetRecord(string typ, string recordId);
        Task<bool> RecordExists(string typ, string recordId);
        Task<bool> WriteRecord(string typ, string recordId, string content);
        Task<bool> DeleteRecord(string typ, string recordId);
        /// <summary>
        /// A null result is replaced by an empty dictionary in Database.LoadRecords.
        /// </summary>
        Task<Dictionary<string, string>?> LoadRecords(string typ, string parent = "");
        Task<int> GetNextId(string typ);
        Task<bool> SetVersion(string version);
        Task<string?> GetVersion();
        void AddSettingsForm(ISettingsManager manager, StackPanel stackPanel);
        Task<List<string>> GetInstances();
        Task<bool> AddInstances(string name);
        Task<bool> CreateBackup(string version);
        Task<bool> RestoreBackup(string currentVersion, string oldVersion);
    }
}
