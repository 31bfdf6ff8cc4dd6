/*
 * Ids of the decoder functions, each value spelled exactly like its identifier.
 */
namespace Shared.Decoder
{
    /// <summary>
    /// The ids are compared as plain strings, so changing a value changes the function it names,
    /// while the identifier can be renamed freely.
    /// </summary>
    public class BasicFunctionTypes
    {
        public const string Fahrtlicht = "Fahrtlicht";
        public const string LichtWeissVorne = "LichtWeissVorne";
        public const string LichtWeissHinten = "LichtWeissHinten";
        public const string LichtRotVorne = "LichtRotVorne";
        public const string LichtRotHinten = "LichtRotHinten";
        public const string FernlichtVorne = "FernlichtVorne";
        public const string FernlichtHinten = "FernlichtHinten";
        public const string SoundAn = "SoundAn";
        public const string SoundUnterdruecken = "SoundUnterdruecken";
        /// <summary>
        /// The forward and backward cab lights are separate ids here, and FuehrerstandLicht below
        /// is one more id of its own; the code does not link any of them to the others.
        /// </summary>
        public const string FuehrerstandLichtVorwaerts = "FuehrerstandLichtVorwaerts";
        public const string FuehrerstandLichtRueckwaerts = "FuehrerstandLichtRueckwaerts";
        public const string Innenbeleuchtung = "Innenbeleuchtung";
        public const string Zugzielanzeiger = "Zugzielanzeiger";
        public const string RauchAn = "RauchAn";
        public const string Hupe1 = "Hupe1";
        public const string Hupe2 = "Hupe2";
        public const string TuergeraueschFuehrerstand = "TuergeraueschFuehrerstand";
        public const string TuergeraueschFahrgaeste = "TuergeraueschFahrgaeste";
        public const string ZugfuehrerFenster = "ZugfuehrerFenster";
        public const string Panograph1 = "Panograph1";
        public const string Panograph2 = "Panograph2";
        public const string ELokModus = "ELokModus";
        public const string DieselLokModus = "DieselLokModus";
        public const string Fahrpultbeleuchtung = "Fahrpultbeleuchtung";
        public const string FuehrerstandLicht = "FuehrerstandLicht";
        /// <summary>
        /// Like every constant here, these two are just ids; nothing in this class switches a light
        /// off or ties them to LichtVorne or LichtHinten ids.
        /// </summary>
        public const string LichtHintenAus = "LichtHintenAus";
        public const string LichtVorneAus = "LichtVorneAus";
        public const string Fernlicht = "Fernlicht";
    }
}

namespace Shared.Decoder.Misc
{
    /// <summary>
    /// The classes in this namespace hold function ids for one model each, kept apart from the
    /// basic ids, so the same word in two classes is still a separate constant.
    /// </summary>
    public class ViessmannStopfexpress
    {
        public const string WarnblinkleuchtenVorneHintenDach = "WarnblinkleuchtenVorneHintenDach";
        public const string Arbeitsmodus = "Arbeitsmodus";
        public const string Schlittenbeleuchtung = "Schlittenbeleuchtung";
        public const string WarnblinkleuchtenVorneHinten = "WarnblinkleuchtenVorneHinten";
        public const string WarnblinkleuchtenDach = "WarnblinkleuchtenDach";
        public const string Stopfen1x = "Stopfen1x";
        public const string SchlittenNachVorne = "SchlittenNachVorne";
        /// <summary>
        /// The value repeats the identifier letter for letter, so a lookup for this function has to
        /// use this exact spelling.
        /// </summary>
        public const string SchlittenNachNachhinten = "SchlittenNachNachhinten";
    }

    /// <summary>
    /// As in the class above, these are only string constants; nothing here maps them to function
    /// numbers or outputs.
    /// </summary>
    public class ViessmannRobelKran
    {
        public const string Kranbetrieb = "Kranbetrieb";
        public const string Kranrueckstellung = "Kranrueckstellung";
        public const string BlinklichtDach = "BlinklichtDach";
        public const string Kompressor = "Kompressor";
    }
}
