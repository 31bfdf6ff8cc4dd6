/*
 * Seeds six default "InstandhaltungArbeitsschritt" records, one per work step name in a fixed
 * list, each holding only a "Name" value.
 */
using Shared;
using Shared.Database;

namespace Updater.Datasets
{
    public class E_Arbeitsschritte : IInitialDataset
    {
        public string GetRecordType()
        {
            return "InstandhaltungArbeitsschritt";
        }
        public List<Record> GetDataset()
        {
            List<Record> records = [];

            List<string> arbeitsschritte = ["Decoder einbauen", "Elektrische Kupplung einbauen", "Kupplung tauschen", "Innenbeleuchtung einbauen", "Programmieren", "Figuren einsetzen"];

            for (int i = 0; i < arbeitsschritte.Count; i++)
            {
                // The second constructor argument is built from the list index, so the entries get
                // Default0 through Default5. Reordering or inserting names shifts which name pairs
                // with which of these values.
                records.Add(new Record(null, "Default" + i, null)
                    .SetValue("Name", arbeitsschritte[i]));
            }

            return records;

        }
    }
}
