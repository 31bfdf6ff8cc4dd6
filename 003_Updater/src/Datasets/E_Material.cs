/*
 * Seeds default "Gegenstand" records from a fixed list of material items. Each item holds a
 * category, description, quantity, manufacturer, article number and EAN. The list is turned into
 * one Record per item with those values set. The manufacturer is passed as a record from
 * A_HerstellerModell and kept only as its Id string. Items without a known maker use Sonstiger
 * with empty article number and EAN.
 */
using Shared;
using Shared.Database;

namespace Updater.Datasets
{
    public class E_Material : IInitialDataset
    {
        public string GetRecordType()
        {
            return "Gegenstand";
        }
        public List<Record> GetDataset()
        {
            List<Record> records = [];

            // Constructor argument order is category, description, quantity, manufacturer, article
            // number, EAN. The quantity comes third here, unlike the property order in
            // E_MaterialItem.
            List<E_MaterialItem> materialList =
            [
                new("Instandhaltung", "Elektrische Kupplung Viessmann", 2, A_HerstellerModell.Viessmann, "5048", "4026602050485"),
                new("Instandhaltung", "Kurzkupplung Fleischmann", 50, A_HerstellerModell.Fleischmann, "386515", "4005575000161"),
                new("Instandhaltung", "4-Polige Kupplung Brawa", 4, A_HerstellerModell.BRAWA, "93716", "4012278937168"),
                new("Instandhaltung", "6-Polige Kupplung Brawa", 4, A_HerstellerModell.BRAWA, "93717", "4012278937175"),
                new("Instandhaltung", "ESU Innenbeleuchtung Gelb", 1, A_HerstellerModell.ESU, "50719", "4044645507193"),
                new("Instandhaltung", "ESU Innenbeleuchtung Weiß", 1, A_HerstellerModell.ESU, "50718", "4044645507186"),
                new("Instandhaltung", "Innenbeleuchtung Gelb", 1, A_HerstellerModell.Sonstiger, "", ""),
                new("Instandhaltung", "Innenbeleuchtung Weiß", 1, A_HerstellerModell.Sonstiger, "", ""),
                new("Instandhaltung", "ESU Lok-Decoder mit Sound Plux 22", 1, A_HerstellerModell.ESU, "58412", "4044645584125"),
                new("Instandhaltung", "ESU Lok-Decoder mit Sound 21-MTC", 1, A_HerstellerModell.ESU, "58419", "4044645584194"),
                new("Instandhaltung", "ESU Lok-Decoder mit Sound 8-Polig", 1, A_HerstellerModell.ESU, "58410", "4044645584101"),
                new("Instandhaltung", "ESU Funktions-Decoder ohne Sound Plux 22", 1, A_HerstellerModell.ESU, "59212", "4044645592120"),
                new("Instandhaltung", "ESU Funktions-Decoder ohne Sound 21-MTC", 1, A_HerstellerModell.ESU, "59219", "4044645592199"),
                new("Instandhaltung", "ESU Funktions-Decoder ohne Sound 8-Polig", 1, A_HerstellerModell.ESU, "59210", "4044645592106"),
                new("Instandhaltung", "ESU Funktions-Decoder mit Sound 21-MTC", 1, A_HerstellerModell.ESU, "58219", "4044645582190"),
                new("Instandhaltung", "ESU Funktions-Decoder mit Sound 8-Polig", 1, A_HerstellerModell.ESU, "58210", "4044645582107"),
                new("Instandhaltung", "Radschleifer mit geflochtenem draht", 1, A_HerstellerModell.Sonstiger, "", "")
            ];

            for (int i = 0; i < materialList.Count; i++)
            {
                // The key combines category and list index, so the first item becomes
                // "Instandhaltung_Default0" and the seventeenth becomes
                // "Instandhaltung_Default16". Changing the list order therefore changes which item
                // carries which key.
                records.Add(new Record(null, materialList[i].Typ + "_Default" + i, null)
                    .SetValue("Beschreibung", materialList[i].Beschreibung)
                    .SetValue("EAN", materialList[i].EAN)
                    .SetValue("Artikelnummer", materialList[i].Artikelnummer)
                    .SetValue("Inhalt", materialList[i].Inhalt)
                    .SetValue("Hersteller", materialList[i].Hersteller, "HerstellerModell"));
            }

            return records;

        }
    }

    /// <summary>
    /// Holds the data for one seeded material entry. The constructor copies its arguments, and the
    /// manufacturer record is stored only as its Id string.
    /// </summary>
    public class E_MaterialItem
    {
        public string Typ { get; set; } = "";
        public string Beschreibung { get; set; } = "";
        public string Hersteller { get; set; } = "";
        public string Artikelnummer { get; set; } = "";
        public string EAN { get; set; } = "";
        public int Inhalt { get; set; } = 0;
        public E_MaterialItem(string typ, string beschreibung, int inhalt, Record hersteller, string artikelnummer, string ean = "")
        {
            this.Typ = typ;
            this.Beschreibung = beschreibung;
            this.Inhalt = inhalt;
            // The hersteller argument must not be null, because reading Id on a null record throws
            // a NullReferenceException.
            this.Hersteller = hersteller.Id;
            this.Artikelnummer = artikelnummer;
            this.EAN = ean;
        }
    }
}
