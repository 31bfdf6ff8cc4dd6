/*
 * Entry point to the records: Initialize picks the driver named by the DatabaseDriver setting and
 * starts it; the static members then go through that driver.
 */
using Shared.Database.Driver;
using Shared.Settings;
using Shared.Views.ApplicationLoader;

namespace Shared.Database
{
    public class Database
    {
        private static IDatabaseDriver? _driver;

        public async Task Initialize(IApplicationLogger logger)
        {
            _driver = Helper.GetDriverInstance() ?? throw new Exception($"Der Datenbanktreiber '{IniParser.GetString("DatabaseDriver", "", "")}' wird nicht unterstützt");
            await _driver.Init(logger);
        }

        public async Task Shutdown(IApplicationLogger logger)
        {
            await _driver!.Shutdown(logger);
        }

        /// <summary>
        /// Reads "0.71.0", "0.71.0+commit" or "v0.71.0"; anything else gives null.
        /// </summary>
        public static Version? ParseSimple(string? text)
        {
            return Version.TryParse(text?.Split('+')[0].Trim().TrimStart('v'), out var version) ? version : null;
        }

        public static async Task<Version?> GetVersion()
        {
            return ParseSimple(await _driver!.GetVersion());
        }

        public static async Task<bool> SetVersion(Version version)
        {
            return await _driver!.SetVersion(version.ToString());
        }

        public static async Task<bool> CreateBackup(Version? version)
        {
            return await _driver!.CreateBackup(version?.ToString() ?? "");
        }

        /// <summary>
        /// A missing record (the in-memory server answers it with an empty reply) gives null, and is written to the console unless silent is set.
        /// </summary>
        public static async Task<Record?> LoadRecord(string type, string id, bool silent = false)
        {
            var content = await _driver!.GetRecord(type, id);
            if (string.IsNullOrEmpty(content) && !silent) Console.WriteLine($"Record {type}/{id} nicht gefunden");
            return string.IsNullOrEmpty(content) ? null : new Record(type, id, content);
        }

        public static async Task<Dictionary<string, Record>> LoadRecords(string type, string parent = "")
        {
            var records = await _driver!.LoadRecords(type, parent) ?? new();
            return records.ToDictionary(r => r.Key, r => new Record(type, r.Key, r.Value));
        }

        /// <summary>
        /// A record without an id gets the driver's next id of its type.
        /// </summary>
        public static async Task<bool> SaveRecord(Record record)
        {
            if (record.Id == "") record.Id = (await _driver!.GetNextId(record.Typ)).ToString();
            return await _driver!.WriteRecord(record.Typ, record.Id, record.GetContent());
        }
    }
}
