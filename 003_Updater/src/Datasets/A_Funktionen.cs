/*
 * Supplies a fixed list of function records as an initial dataset, together with a record type
 * name for them. Every record is built the same way: a constant is passed to the Record
 * constructor with null as the first argument, the Name column is set to that same constant, and a
 * German description goes into the Beschreibung column. The first group comes from
 * BasicFunctionTypes, and two later groups come from model-specific constant classes. Only those
 * two later groups also fill the Hinweis column. Nothing is read or stored between calls, so the
 * two methods can be called in any order and any number of times.
 */
using System.Collections.Generic;
using Shared;
using Shared.Decoder;
using Shared.Decoder.Misc;
using Shared.Database;

namespace Updater.Datasets
{
    /// <summary>
    /// Implements IInitialDataset by pairing a fixed type name with a list of records built in
    /// code. The class has no fields and no constructor logic, so every instance behaves the same.
    /// Adding a function means adding one more entry to the list in GetDataset, following the same
    /// chained pattern as the existing ones.
    /// </summary>
    public class A_Funktionen : IInitialDataset
    {
        /// <summary>
        /// Names the record type that the entries from GetDataset belong to; the two methods are
        /// meant to be used as a pair.
        /// </summary>
        public string GetRecordType()
        {
            // A fixed literal, so every call returns the same type name, however often it is
            // called and whatever the state of the list.
            return "Funktion";
        }

        /// <summary>
        /// Builds a new list on every call with 40 entries: 28 basic functions, 8 in the first
        /// model-specific group and 4 in the second. Because the list and every Record are created
        /// fresh with new, a caller that changes the returned list or its records does not affect
        /// later calls.
        /// </summary>
        public List<Record> GetDataset()
        {
            // Each entry chains SetValue calls onto a new Record, and the final result of the
            // chain is what goes into the list. Name is always set from the same constant given to
            // the constructor, so changing a constant changes both values together. Basic entries
            // set only Name and Beschreibung and never touch Hinweis. Model-specific entries
            // always set Hinweis, using an empty string where there is no note, as for
            // Arbeitsmodus and all four entries in the last group. Hinweis texts such as the one
            // on Stopfen1x refer to function keys like F4 and to Fahrstufe 0; they are stored here
            // only as text, and nothing in this class checks or enforces them.
            return new List<Record>() {
                new Record(null, BasicFunctionTypes.Fahrtlicht).SetValue(Column.Name, BasicFunctionTypes.Fahrtlicht).SetValue(Column.Beschreibung, "Fahrtlicht an"),
                new Record(null, BasicFunctionTypes.LichtWeissVorne).SetValue(Column.Name, BasicFunctionTypes.LichtWeissVorne).SetValue(Column.Beschreibung, "Licht Weiss Vorne"),
                new Record(null, BasicFunctionTypes.LichtWeissHinten).SetValue(Column.Name, BasicFunctionTypes.LichtWeissHinten).SetValue(Column.Beschreibung, "Licht Weiss Hinten"),
                new Record(null, BasicFunctionTypes.LichtRotVorne).SetValue(Column.Name, BasicFunctionTypes.LichtRotVorne).SetValue(Column.Beschreibung, "Licht Rot Vorne"),
                new Record(null, BasicFunctionTypes.LichtRotHinten).SetValue(Column.Name, BasicFunctionTypes.LichtRotHinten).SetValue(Column.Beschreibung, "Licht Rot Hinten"),
                new Record(null, BasicFunctionTypes.FernlichtVorne).SetValue(Column.Name, BasicFunctionTypes.FernlichtVorne).SetValue(Column.Beschreibung, "Fernlicht Vorne"),
                new Record(null, BasicFunctionTypes.FernlichtHinten).SetValue(Column.Name, BasicFunctionTypes.FernlichtHinten).SetValue(Column.Beschreibung, "Fernlicht Hinten"),
                new Record(null, BasicFunctionTypes.SoundAn).SetValue(Column.Name, BasicFunctionTypes.SoundAn).SetValue(Column.Beschreibung, "Sound an / aus"),
                new Record(null, BasicFunctionTypes.SoundUnterdruecken).SetValue(Column.Name, BasicFunctionTypes.SoundUnterdruecken).SetValue(Column.Beschreibung, "Sound Unterdrücken"),
                new Record(null, BasicFunctionTypes.FuehrerstandLichtVorwaerts).SetValue(Column.Name, BasicFunctionTypes.FuehrerstandLichtVorwaerts).SetValue(Column.Beschreibung, "Führerstand Licht Vorwärts"),
                new Record(null, BasicFunctionTypes.FuehrerstandLichtRueckwaerts).SetValue(Column.Name, BasicFunctionTypes.FuehrerstandLichtRueckwaerts).SetValue(Column.Beschreibung, "Führerstand Licht Rückwärts"),
                new Record(null, BasicFunctionTypes.Innenbeleuchtung).SetValue(Column.Name, BasicFunctionTypes.Innenbeleuchtung).SetValue(Column.Beschreibung, "Innenbeleuchtung an / aus"),
                new Record(null, BasicFunctionTypes.Zugzielanzeiger).SetValue(Column.Name, BasicFunctionTypes.Zugzielanzeiger).SetValue(Column.Beschreibung, "Zugzielanzeiger an / aus"),
                new Record(null, BasicFunctionTypes.RauchAn).SetValue(Column.Name, BasicFunctionTypes.RauchAn).SetValue(Column.Beschreibung, "Raucherzeuger an / aus"),
                new Record(null, BasicFunctionTypes.Hupe1).SetValue(Column.Name, BasicFunctionTypes.Hupe1).SetValue(Column.Beschreibung, "Hupe1"),
                new Record(null, BasicFunctionTypes.Hupe2).SetValue(Column.Name, BasicFunctionTypes.Hupe2).SetValue(Column.Beschreibung, "Hupe2"),
                new Record(null, BasicFunctionTypes.TuergeraueschFuehrerstand).SetValue(Column.Name, BasicFunctionTypes.TuergeraueschFuehrerstand).SetValue(Column.Beschreibung, "Tür Lok öffnen / schließen"),
                new Record(null, BasicFunctionTypes.TuergeraueschFahrgaeste).SetValue(Column.Name, BasicFunctionTypes.TuergeraueschFahrgaeste).SetValue(Column.Beschreibung, "Türen öffnen / schließen"),
                new Record(null, BasicFunctionTypes.ZugfuehrerFenster).SetValue(Column.Name, BasicFunctionTypes.ZugfuehrerFenster).SetValue(Column.Beschreibung, "Zugfuehrer Fenster öffnen"),
                new Record(null, BasicFunctionTypes.Panograph1).SetValue(Column.Name, BasicFunctionTypes.Panograph1).SetValue(Column.Beschreibung, "Panograph 1 heben / senken"),
                new Record(null, BasicFunctionTypes.Panograph2).SetValue(Column.Name, BasicFunctionTypes.Panograph2).SetValue(Column.Beschreibung, "Panograph 2 heben / senken"),
                new Record(null, BasicFunctionTypes.ELokModus).SetValue(Column.Name, BasicFunctionTypes.ELokModus).SetValue(Column.Beschreibung, "E-Lok Modus aktivieren"),
                new Record(null, BasicFunctionTypes.DieselLokModus).SetValue(Column.Name, BasicFunctionTypes.DieselLokModus).SetValue(Column.Beschreibung, "Diesel-Lok Modus aktivieren"),
                new Record(null, BasicFunctionTypes.Fahrpultbeleuchtung).SetValue(Column.Name, BasicFunctionTypes.Fahrpultbeleuchtung).SetValue(Column.Beschreibung, "Fahrpultbeleuchtung"),
                new Record(null, BasicFunctionTypes.FuehrerstandLicht).SetValue(Column.Name, BasicFunctionTypes.FuehrerstandLicht).SetValue(Column.Beschreibung, "FuehrerstandLicht"),
                new Record(null, BasicFunctionTypes.LichtHintenAus).SetValue(Column.Name, BasicFunctionTypes.LichtHintenAus).SetValue(Column.Beschreibung, "LichtHintenAus"),
                new Record(null, BasicFunctionTypes.LichtVorneAus).SetValue(Column.Name, BasicFunctionTypes.LichtVorneAus).SetValue(Column.Beschreibung, "LichtVorneAus"),
                new Record(null, BasicFunctionTypes.Fernlicht).SetValue(Column.Name, BasicFunctionTypes.Fernlicht).SetValue(Column.Beschreibung, "Fernlicht"),

                //Viessmann Stopfexpress
                new Record(null, ViessmannStopfexpress.WarnblinkleuchtenVorneHintenDach).SetValue(Column.Name, ViessmannStopfexpress.WarnblinkleuchtenVorneHintenDach).SetValue(Column.Beschreibung, "Warnblinkleuchten vorn/hinten/Dach").SetValue(Column.Hinweis, "Wenn aktiv, spielen F6 und F7 keine Rolle. Im Arbeitsmodus immer aktiv."),
                new Record(null, ViessmannStopfexpress.Arbeitsmodus).SetValue(Column.Name, ViessmannStopfexpress.Arbeitsmodus).SetValue(Column.Beschreibung, "Arbeitsmodus").SetValue(Column.Hinweis, ""),
                new Record(null, ViessmannStopfexpress.Schlittenbeleuchtung).SetValue(Column.Name, ViessmannStopfexpress.Schlittenbeleuchtung).SetValue(Column.Beschreibung, "Schlittenbeleuchtung").SetValue(Column.Hinweis, "Im Arbeitsmodus immer aktiv"),
                new Record(null, ViessmannStopfexpress.WarnblinkleuchtenVorneHinten).SetValue(Column.Name, ViessmannStopfexpress.WarnblinkleuchtenVorneHinten).SetValue(Column.Beschreibung, "Warnblinkleuchten vorn/hinten").SetValue(Column.Hinweis, "Im Arbeitsmodus immer aktiv"),
                new Record(null, ViessmannStopfexpress.WarnblinkleuchtenDach).SetValue(Column.Name, ViessmannStopfexpress.WarnblinkleuchtenDach).SetValue(Column.Beschreibung, "Warnblinkleuchten Dach").SetValue(Column.Hinweis, "Im Arbeitsmodus immer aktiv"),
                new Record(null, ViessmannStopfexpress.Stopfen1x).SetValue(Column.Name, ViessmannStopfexpress.Stopfen1x).SetValue(Column.Beschreibung, "1x Stopfen").SetValue(Column.Hinweis, "Nur im Arbeitsmodus (F4 = aktiv) und bei Fahrstufe 0 erlaubt"),
                new Record(null, ViessmannStopfexpress.SchlittenNachVorne).SetValue(Column.Name, ViessmannStopfexpress.SchlittenNachVorne).SetValue(Column.Beschreibung, "Schlitten nach vorn bewegen").SetValue(Column.Hinweis, "Nur im Arbeitsmodus (F4 = aktiv) und bei Fahrstufe 0 erlaubt"),
                new Record(null, ViessmannStopfexpress.SchlittenNachNachhinten).SetValue(Column.Name, ViessmannStopfexpress.SchlittenNachNachhinten).SetValue(Column.Beschreibung, "Schlitten nach hinten bewegen").SetValue(Column.Hinweis, "Nur im Arbeitsmodus (F4 = aktiv) und bei Fahrstufe 0 erlaubt"),

                //RobelKran
                new Record(null, ViessmannRobelKran.Kranbetrieb).SetValue(Column.Name, ViessmannRobelKran.Kranbetrieb).SetValue(Column.Beschreibung, "Kranbetrieb").SetValue(Column.Hinweis, ""),
                new Record(null, ViessmannRobelKran.Kranrueckstellung).SetValue(Column.Name, ViessmannRobelKran.Kranrueckstellung).SetValue(Column.Beschreibung, "Kranrückstellung").SetValue(Column.Hinweis, ""),
                new Record(null, ViessmannRobelKran.BlinklichtDach).SetValue(Column.Name, ViessmannRobelKran.BlinklichtDach).SetValue(Column.Beschreibung, "BlinklichtDach").SetValue(Column.Hinweis, ""),
                new Record(null, ViessmannRobelKran.Kompressor).SetValue(Column.Name, ViessmannRobelKran.Kompressor).SetValue(Column.Beschreibung, "Kompressor").SetValue(Column.Hinweis, "")
            };
        }
    }
}
