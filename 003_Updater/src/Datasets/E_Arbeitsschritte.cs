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

            List<string> materialList = ["Decoder einbauen", "Elektrische Kupplung einbauen", "Kupplung tauschen", "Innenbeleuchtung einbauen", "Programmieren", "Figuren einsetzen"];

            for (int i = 0; i < materialList.Count; i++)
            {
                records.Add(new Record(null, "Default" + i, null)
                    .SetValue("Name", materialList[i]));
            }

            return records;

        }
    }
}
