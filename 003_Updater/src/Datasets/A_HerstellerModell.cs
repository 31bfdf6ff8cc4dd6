/*
 * Builds the fixed list of model manufacturer records of type "HerstellerModell" for the updater's
 * initial data. Each record has a key name, a display Name and an EANStart string, and some also
 * have Disabled set to true. GetDataset creates every record anew on each call and, while building
 * the list, stores six of them in public static fields. Other datasets read those fields to link
 * their own records to a manufacturer by Id. For that to work, GetDataset here must run before
 * theirs, or the fields are still null.
 */
using Shared;
using Shared.Database;
using System.Collections.Generic;
using System.Linq;

namespace Updater.Datasets
{
	/// <summary>
	/// Implements IInitialDataset, so the updater can ask it for a record type and a list of
	/// records. Instances hold no state of their own. Everything kept between calls lives in the
	/// static fields below, and only GetDataset writes them.
	/// </summary>
	public class A_HerstellerModell : IInitialDataset
	{
		/// <summary>
		/// Null until GetDataset runs, so reading PIKO.Id before that throws
		/// NullReferenceException. D_Baureihen reads this field for its BR28-Piko record.
		/// </summary>
		public static Record PIKO;
		/// <summary>
		/// D_Baureihen reads this field twice, for its Robel and Stopfexpress records, so both
		/// depend on GetDataset having run first.
		/// </summary>
		public static Record Viessmann;
		/// <summary>
		/// Holds the ESU record from the most recent GetDataset call. It stays null before the
		/// first call.
		/// </summary>
		public static Record ESU;
		/// <summary>
		/// Receives the record whose key name is "Brawa" and whose Name is "Brawa", despite the
		/// upper-case field name. It is the last element of the initial collection expression.
		/// </summary>
		public static Record BRAWA;
		/// <summary>
		/// Holds the final entry of the list, key name "Sonstiger" with Name "Sonstiger
		/// Hersteller". It is the only captured record whose display Name differs from its key.
		/// </summary>
		public static Record Sonstiger;
		/// <summary>
		/// The fields are declared in a different order from the list. GetDataset assigns them in
		/// list order (BRAWA, ESU, Fleischmann, PIKO, Viessmann, Sonstiger), but all of them are
		/// set by the time it returns.
		/// </summary>
		public static Record Fleischmann;

		/// <summary>
		/// D_Baureihen passes this same string as the third SetValue argument when it links to
		/// these records. Renaming it here without changing those calls breaks the match between
		/// the two datasets.
		/// </summary>
		public string GetRecordType()
		{
			return "HerstellerModell";
		}

		/// <summary>
		/// Each call builds new Record objects and reassigns all six static fields. After a second
		/// call, any Record object kept from the first call is not part of the newly returned list.
		/// </summary>
		public List<Record> GetDataset()
		{
			// The list starts as a collection expression holding the entries up to Brawa. Each
			// SetValue call returns the Record, so the calls chain inside the expression. Every
			// entry sets Name and EANStart. Only some add Disabled with true, and the rest never
			// set Disabled at all rather than setting it to false.
			List<Record> records = [
				new Record( name: "87Train").SetValue("Name", "87Train").SetValue("EANStart","").SetValue("Disabled",true),
				new Record( name: "ACEModelle").SetValue("Name", "ACE Modelle").SetValue("EANStart","").SetValue("Disabled",true),
				new Record( name: "ACME").SetValue("Name", "ACME").SetValue("EANStart","8020200"),
				new Record( name: "ADE").SetValue("Name", "ADE").SetValue("EANStart",""),
				new Record( name: "AimXModels").SetValue("Name", "AimX Models").SetValue("EANStart","").SetValue("Disabled",true),
				new Record( name: "ALBERTMODELL").SetValue("Name", "ALBERT MODELL").SetValue("EANStart",""),
				new Record( name: "ALMROSE").SetValue("Name", "ALMROSE").SetValue("EANStart","").SetValue("Disabled",true),
				new Record( name: "AMMO").SetValue("Name", "AMMO").SetValue("EANStart","").SetValue("Disabled",true),
				new Record( name: "ArndtSpezialModelle").SetValue("Name", "Arndt Spezial Modelle").SetValue("EANStart",""),
				new Record( name: "Arnold").SetValue("Name", "Arnold").SetValue("EANStart","").SetValue("Disabled",true),
				new Record( name: "Artitec").SetValue("Name", "Artitec").SetValue("EANStart",""),
				new Record( name: "Athearn").SetValue("Name", "Athearn").SetValue("EANStart","").SetValue("Disabled",true),
				new Record( name: "Auhagen").SetValue("Name", "Auhagen").SetValue("EANStart",""),
				new Record( name: "AZARModels").SetValue("Name", "AZAR Models").SetValue("EANStart","").SetValue("Disabled",true),
				new Record( name: "Bachmann").SetValue("Name", "Bachmann").SetValue("EANStart",""),
				new Record( name: "BELIBECO").SetValue("Name", "BELI-BECO").SetValue("EANStart","").SetValue("Disabled",true),
				new Record( name: "Bemo").SetValue("Name", "Bemo").SetValue("EANStart",""),
				new Record( name: "Brawa").SetValue("Name", "Brawa").SetValue("EANStart","4012278"),
			];
			// records.Last() returns the element added most recently, here the Brawa record that
			// closes the collection expression. Each capture must sit directly after the Add or
			// initializer of its record. Moved below the next Add, it would store the following
			// manufacturer instead.
			BRAWA = records.Last();
			// From here on, entries are appended one Add at a time, which lets a static field take
			// a record with Last() right after it is added. The order of the Add calls is the
			// order of the returned list.
			records.Add(
				new Record( name: "Brekina").SetValue("Name", "Brekina").SetValue("EANStart","4026538"));
			records.Add(
				new Record( name: "Busch").SetValue("Name", "Busch").SetValue("EANStart","4001738"));
			records.Add(
				new Record( name: "Carson").SetValue("Name", "Carson").SetValue("EANStart","").SetValue("Disabled",true));
			records.Add(
				new Record( name: "DAPOL").SetValue("Name", "DAPOL").SetValue("EANStart",""));
			records.Add(
				new Record( name: "Dekas").SetValue("Name", "Dekas").SetValue("EANStart","").SetValue("Disabled",true));
			// The EANStart values differ in length. This one and Magnorail's have thirteen digits,
			// most others have seven, and Viessmann's has eight. They are plain strings and are
			// stored as written.
			records.Add(
				new Record( name: "DiecastMasters").SetValue("Name", "Diecast Masters").SetValue("EANStart", "1427767000003"));
			records.Add(
				new Record( name: "Digikeijs").SetValue("Name", "Digikeijs").SetValue("EANStart",""));
			records.Add(
				new Record( name: "DoehlerHaass").SetValue("Name", "Doehler&Haass").SetValue("EANStart",""));
			records.Add(
				new Record( name: "Electrotren").SetValue("Name", "Electrotren").SetValue("EANStart",""));
			// ESU is added here and captured on the next line, before Evergreen follows.
			records.Add(
				new Record( name: "ESU").SetValue("Name", "ESU").SetValue("EANStart","4044645"));
			// Same Last() pattern as for Brawa. The Evergreen Add below must stay after this line,
			// or ESU would point at Evergreen.
			ESU = records.Last();
			records.Add(
				new Record( name: "Evergreen").SetValue("Name", "Evergreen").SetValue("EANStart","").SetValue("Disabled",true));
			records.Add(
				new Record( name: "ExactTrain").SetValue("Name", "Exact-Train").SetValue("EANStart","").SetValue("Disabled",true));
			records.Add(
				new Record( name: "Faller").SetValue("Name", "Faller").SetValue("EANStart",""));
			records.Add(
				new Record( name: "Feldherr").SetValue("Name", "Feldherr").SetValue("EANStart","").SetValue("Disabled",true));
			records.Add(
				new Record( name: "fischermodell").SetValue("Name", "fischer-modell").SetValue("EANStart","").SetValue("Disabled",true));
			// Fleischmann is one of the enabled entries with a non-empty EANStart, and it is
			// captured for use by other datasets.
			records.Add(
				new Record( name: "Fleischmann").SetValue("Name", "Fleischmann").SetValue("EANStart","4005300"));
			// Captured immediately, before the Guetzold Add changes what Last() returns.
			Fleischmann = records.Last();
			// The key name spells the ü of the Name as ue. Key names in this list use only letters
			// and digits, while Name keeps umlauts, spaces, hyphens and other punctuation, as in
			// Jaegerndorf and Schoenwitz below.
			records.Add(
				new Record( name: "Guetzold").SetValue("Name", "Gützold").SetValue("EANStart",""));
			records.Add(
				new Record( name: "Hack").SetValue("Name", "Hack").SetValue("EANStart",""));
			records.Add(
				new Record( name: "Halling").SetValue("Name", "Halling").SetValue("EANStart",""));
			records.Add(
				new Record( name: "Heico").SetValue("Name", "Heico").SetValue("EANStart",""));
			records.Add(
				new Record( name: "Heki").SetValue("Name", "Heki").SetValue("EANStart",""));
			records.Add(
				new Record( name: "Heljan").SetValue("Name", "Heljan").SetValue("EANStart",""));
			records.Add(
				new Record( name: "Heris").SetValue("Name", "Heris").SetValue("EANStart",""));
			records.Add(
				new Record( name: "Herpa").SetValue("Name", "Herpa").SetValue("EANStart","4013150"));
			records.Add(
				new Record( name: "Hobbytrain").SetValue("Name", "Hobbytrain").SetValue("EANStart",""));
			records.Add(
				new Record( name: "Hornby").SetValue("Name", "Hornby").SetValue("EANStart",""));
			records.Add(
				new Record( name: "Humbrol").SetValue("Name", "Humbrol").SetValue("EANStart","").SetValue("Disabled",true));
			records.Add(
				new Record( name: "IGRAModel").SetValue("Name", "IGRA Model").SetValue("EANStart","").SetValue("Disabled",true));
			records.Add(
				new Record( name: "ITALERI").SetValue("Name", "ITALERI").SetValue("EANStart","").SetValue("Disabled",true));
			records.Add(
				new Record( name: "Jaegerndorf").SetValue("Name", "Jägerndorf").SetValue("EANStart",""));
			records.Add(
				new Record( name: "Joswood").SetValue("Name", "Joswood").SetValue("EANStart",""));
			records.Add(
				new Record( name: "Jouef").SetValue("Name", "Jouef").SetValue("EANStart",""));
			records.Add(
				new Record( name: "Juweela").SetValue("Name", "Juweela").SetValue("EANStart",""));
			records.Add(
				new Record( name: "Kato").SetValue("Name", "Kato").SetValue("EANStart","").SetValue("Disabled",true));
			records.Add(
				new Record( name: "KATOLemke").SetValue("Name", "KATO/Lemke").SetValue("EANStart","").SetValue("Disabled",true));
			records.Add(
				new Record( name: "Kibri").SetValue("Name", "Kibri").SetValue("EANStart",""));
			records.Add(
				new Record( name: "KRES").SetValue("Name", "KRES").SetValue("EANStart",""));
			records.Add(
				new Record( name: "LadegueterBauer").SetValue("Name", "Ladegüter Bauer").SetValue("EANStart","").SetValue("Disabled",true));
			// The key drops the spaces and the apostrophe of the display Name "Lars op 't Hof
			// Scenery", following the same letters-and-digits rule for keys.
			records.Add(
				new Record( name: "LarsoptHofScenery").SetValue("Name", "Lars op 't Hof Scenery").SetValue("EANStart","").SetValue("Disabled",true));
			records.Add(
				new Record( name: "LeGrand").SetValue("Name", "LeGrand").SetValue("EANStart","").SetValue("Disabled",true));
			records.Add(
				new Record( name: "LemkeCollection").SetValue("Name", "Lemke Collection").SetValue("EANStart",""));
			records.Add(
				new Record( name: "Lenz").SetValue("Name", "Lenz").SetValue("EANStart","").SetValue("Disabled",true));
			records.Add(
				new Record( name: "LGB").SetValue("Name", "LGB").SetValue("EANStart","").SetValue("Disabled",true));
			records.Add(
				new Record( name: "Liliput").SetValue("Name", "Liliput").SetValue("EANStart", "9004396"));
			records.Add(
				new Record( name: "Lima").SetValue("Name", "Lima").SetValue("EANStart", "4034262"));
			records.Add(
				new Record( name: "LSModels").SetValue("Name", "LS-Models").SetValue("EANStart",""));
			records.Add(
				new Record( name: "LUX").SetValue("Name", "LUX").SetValue("EANStart",""));
			records.Add(
				new Record( name: "MAFEN").SetValue("Name", "MAFEN").SetValue("EANStart",""));
			records.Add(
				new Record( name: "Magnorail").SetValue("Name", "Magnorail").SetValue("EANStart", "7340066001036"));
			records.Add(
				new Record( name: "Maerklin").SetValue("Name", "Märklin").SetValue("EANStart", "4001883"));
			records.Add(
				new Record( name: "MBRmodel").SetValue("Name", "MBR model").SetValue("EANStart", "").SetValue("Disabled", true));
			records.Add(
				new Record( name: "Mehano").SetValue("Name", "Mehano").SetValue("EANStart", "3850123"));
			records.Add(
				new Record( name: "Merten").SetValue("Name", "Merten").SetValue("EANStart", "").SetValue("Disabled", true));
			records.Add(
				new Record( name: "MFTrain").SetValue("Name", "MF Train").SetValue("EANStart", "").SetValue("Disabled", true));
			records.Add(
				new Record( name: "minicar").SetValue("Name", "minicar").SetValue("EANStart", "").SetValue("Disabled", true));
			records.Add(
				new Record( name: "Minichamps").SetValue("Name", "Minichamps").SetValue("EANStart", "").SetValue("Disabled", true));
			records.Add(
				new Record( name: "MiNisLemke").SetValue("Name", "MiNis/Lemke").SetValue("EANStart", "").SetValue("Disabled", true));
			records.Add(
				new Record( name: "minitec").SetValue("Name", "minitec").SetValue("EANStart", "").SetValue("Disabled", true));
			records.Add(
				new Record( name: "MINITRAINS").SetValue("Name", "MINITRAINS").SetValue("EANStart", "").SetValue("Disabled", true));
			records.Add(
				new Record( name: "Minitrix").SetValue("Name", "Minitrix").SetValue("EANStart", "").SetValue("Disabled", true));
			records.Add(
				new Record( name: "ModellbahnUnion").SetValue("Name", "Modellbahn Union").SetValue("EANStart", ""));
			records.Add(
				new Record( name: "ModelScene").SetValue("Name", "Model-Scene").SetValue("EANStart", "").SetValue("Disabled", true));
			records.Add(
				new Record( name: "ModelsWorld").SetValue("Name", "ModelsWorld").SetValue("EANStart", "").SetValue("Disabled", true));
			records.Add(
				new Record( name: "NMJ").SetValue("Name", "NMJ").SetValue("EANStart", "").SetValue("Disabled", true));
			records.Add(
				new Record( name: "NOCH").SetValue("Name", "NOCH").SetValue("EANStart", "4007246"));
			records.Add(
				new Record( name: "NPE").SetValue("Name", "NPE").SetValue("EANStart", "").SetValue("Disabled", true));
			records.Add(
				new Record( name: "NTrain").SetValue("Name", "N-Train").SetValue("EANStart", "").SetValue("Disabled", true));
			records.Add(
				new Record( name: "PanPastel").SetValue("Name", "PanPastel").SetValue("EANStart", "").SetValue("Disabled", true));
			records.Add(
				new Record( name: "Peco").SetValue("Name", "Peco").SetValue("EANStart", ""));
			// The key "PiRATA" drops the dots of the Name "Pi.R.A.T.A.".
			records.Add(
				new Record( name: "PiRATA").SetValue("Name", "Pi.R.A.T.A.").SetValue("EANStart", "").SetValue("Disabled", true));
			// PIKO is added and then captured on the next line. D_Baureihen links its BR28-Piko
			// record to this record's Id.
			records.Add(
				new Record( name: "PIKO").SetValue("Name", "PIKO").SetValue("EANStart", "4015615"));
			// Must stay directly after the PIKO Add. The pmt Add that follows would otherwise be
			// the record taken by Last().
			PIKO = records.Last();
			records.Add(
				new Record( name: "pmt").SetValue("Name", "pmt").SetValue("EANStart", "").SetValue("Disabled", true));
			records.Add(
				new Record( name: "Preiser").SetValue("Name", "Preiser").SetValue("EANStart", ""));
			records.Add(
				new Record( name: "PROSES").SetValue("Name", "PROSES").SetValue("EANStart", "").SetValue("Disabled", true));
			records.Add(
				new Record( name: "PTTRAINS").SetValue("Name", "PT TRAINS").SetValue("EANStart", "").SetValue("Disabled", true));
			records.Add(
				new Record( name: "R37").SetValue("Name", "R37").SetValue("EANStart", "").SetValue("Disabled", true));
			records.Add(
				new Record( name: "REEModeles").SetValue("Name", "REE-Modeles").SetValue("EANStart", ""));
			records.Add(
				new Record( name: "Revell").SetValue("Name", "Revell").SetValue("EANStart", "").SetValue("Disabled", true));
			records.Add(
				new Record( name: "Rietze").SetValue("Name", "Rietze").SetValue("EANStart", "4037748"));
			records.Add(
				new Record( name: "Rivarossi").SetValue("Name", "Rivarossi").SetValue("EANStart", ""));
			records.Add(
				new Record( name: "Roco").SetValue("Name", "Roco").SetValue("EANStart", ""));
			records.Add(
				new Record( name: "Rokuhan").SetValue("Name", "Rokuhan").SetValue("EANStart", "").SetValue("Disabled", true));
			records.Add(
				new Record( name: "RTSGreenkeeper").SetValue("Name", "RTS Greenkeeper").SetValue("EANStart", "").SetValue("Disabled", true));
			records.Add(
				new Record( name: "Saxonia").SetValue("Name", "Saxonia").SetValue("EANStart", "").SetValue("Disabled", true));
			records.Add(
				new Record( name: "Schneider").SetValue("Name", "Schneider").SetValue("EANStart", "").SetValue("Disabled", true));
			records.Add(
				new Record( name: "Schoenwitz").SetValue("Name", "Schönwitz").SetValue("EANStart", ""));
			records.Add(
				new Record( name: "Schuco").SetValue("Name", "Schuco").SetValue("EANStart", ""));
			records.Add(
				new Record( name: "Seuthe").SetValue("Name", "Seuthe").SetValue("EANStart", "").SetValue("Disabled", true));
			records.Add(
				new Record( name: "Silhouette").SetValue("Name", "Silhouette").SetValue("EANStart", ""));
			records.Add(
				new Record( name: "Sudexpress").SetValue("Name", "Sudexpress").SetValue("EANStart", ""));
			records.Add(
				new Record( name: "Sommerfeldt").SetValue("Name", "Sommerfeldt").SetValue("EANStart", ""));
			records.Add(
				new Record( name: "Tamiya").SetValue("Name", "Tamiya").SetValue("EANStart", "").SetValue("Disabled", true));
			records.Add(
				new Record( name: "TECHNO").SetValue("Name", "TECHNO").SetValue("EANStart", "").SetValue("Disabled", true));
			records.Add(
				new Record( name: "Tillig").SetValue("Name", "Tillig").SetValue("EANStart", ""));
			records.Add(
				new Record( name: "TOMYTEC").SetValue("Name", "TOMYTEC").SetValue("EANStart", "").SetValue("Disabled", true));
			records.Add(
				new Record( name: "Trix").SetValue("Name", "Trix").SetValue("EANStart", ""));
			records.Add(
				new Record( name: "Uhlenbrock").SetValue("Name", "Uhlenbrock").SetValue("EANStart", ""));
			records.Add(
				new Record( name: "Vallejo").SetValue("Name", "Vallejo").SetValue("EANStart", "").SetValue("Disabled", true));
			// Viessmann's EANStart has eight digits, unlike the seven-digit values of the other
			// enabled entries from Brawa to Rietze.
			records.Add(
				new Record( name: "Viessmann").SetValue("Name", "Viessmann").SetValue("EANStart", "40266020"));
			// Captured before the Vitrains Add. D_Baureihen reads this field's Id for two of its
			// three series.
			Viessmann = records.Last();
			records.Add(
				new Record( name: "Vitrains").SetValue("Name", "Vitrains").SetValue("EANStart", "").SetValue("Disabled", true));
			records.Add(
				new Record( name: "VKModelle").SetValue("Name", "VK-Modelle").SetValue("EANStart",""));
			records.Add(
				new Record( name: "Vollmer").SetValue("Name", "Vollmer").SetValue("EANStart", ""));
			records.Add(
				new Record( name: "WALTHERS").SetValue("Name", "WALTHERS").SetValue("EANStart", "").SetValue("Disabled", true));
			records.Add(
				new Record( name: "Weinert").SetValue("Name", "Weinert").SetValue("EANStart", ""));
			records.Add(
				new Record( name: "Wiking").SetValue("Name", "Wiking").SetValue("EANStart", ""));
			records.Add(
				new Record( name: "WoodlandScenics").SetValue("Name", "Woodland Scenics").SetValue("EANStart", "").SetValue("Disabled", true));
			records.Add(
				new Record( name: "YaMoRC").SetValue("Name", "YaMoRC").SetValue("EANStart", "").SetValue("Disabled", true));
			records.Add(
				new Record( name: "YModelle").SetValue("Name", "Y-Modelle").SetValue("EANStart", "").SetValue("Disabled", true));
			records.Add(
				new Record( name: "Zeitgeist").SetValue("Name", "Zeitgeist").SetValue("EANStart", ""));
			// Sonstiger is appended after all named manufacturers, so it ends the returned list.
			records.Add(
				new Record( name: "Sonstiger").SetValue("Name", "Sonstiger Hersteller").SetValue("EANStart",""));
			// Because this is the last Add, Last() here gives the same record that the returned
			// list ends with.
			Sonstiger = records.Last();
			// By this point all six static fields point at records contained in the returned list.
			return records;
		}
	}
}
