using Shared.Database;

namespace Shared
{
    /// <summary>
    /// Implementers name a record type and return the records to seed for it.
    /// </summary>
    public interface IInitialDataset
    {
        List<Record> GetDataset();
        string GetRecordType();
    }

}
