/*
 * Record type names kept as string constants, each value spelled exactly like its identifier, so
 * code can refer to a type name without repeating the literal.
 */
namespace Shared.Database
{
    /// <summary>
    /// Const fields are copied into calling assemblies at compile time, so a changed value only
    /// takes effect in another assembly after that assembly is rebuilt.
    /// </summary>
    public class Types
    {
        public const string Bereich = "Bereich";
        public const string Lupenelement = "Lupenelement";
        public const string Lupe = "Lupe";
        /// <summary>
        /// This is the only name with a non-ASCII letter. Client encodes every request as UTF-8, so
        /// the Ü is sent as two bytes.
        /// </summary>
        public const string BerÜ = "BerÜ";
        public const string Monitor = "Monitor";
        public const string Fahrstrasse = "Fahrstrasse";
        public const string FahrstrasseElement = "FahrstrasseElement";
        public const string Rangierstrasse = "Rangierstrasse";
        public const string RangierstrasseElement = "RangierstrasseElement";
        public const string DWeg = "DWeg";
        public const string DWegElement = "DWegElement";
        public const string FeldElementZustand = "FeldElementZustand";
        public const string Gruppe = "Gruppe";
        public const string Lok = "Lok";
        public const string LokHistorie = "LokHistorie";
        public const string Zugverband = "Zugverband";
        public const string Funktion = "Funktion";
        public const string HerstellerModell = "HerstellerModell";
        public const string Fahrzeughalter = "Fahrzeughalter";
        public const string Baureihe = "Baureihe";
        public const string InstandhaltungAuftrag = "InstandhaltungAuftrag";
        public const string InstandhaltungAuftragSchritt = "InstandhaltungAuftragSchritt";
        public const string InstandhaltungArbeitsschritt = "InstandhaltungArbeitsschritt";
        public const string Workflow = "Workflow";
        public const string Box = "Box";
        public const string Gegenstand = "Gegenstand";
        public const string BoxBild = "BoxBild";
        public const string Inhaltstyp = "Inhaltstyp";
        public const string Regal = "Regal";
        public const string Fach = "Fach";
        public const string Einlagerung = "Einlagerung";
        public const string Zentrale = "Zentrale";
        public const string PrintJob = "PrintJob";
    }
}
