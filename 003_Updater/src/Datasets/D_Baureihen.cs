/*
 * Supplies three initial "Baureihe" records, each with a display Name, a LokTyp from LokTypen,
 * numeric Höchstgeschwindigkeit and LÜP, and a HerstellerModell link built from a manufacturer
 * record's Id. The links read static fields that A_HerstellerModell.GetDataset fills. That method
 * must run first, or building this list throws on a null field.
 */
using Shared;
using Shared.Database;
using System.Collections.Generic;

namespace Updater.Datasets
{
	public class D_Baureihen : IInitialDataset
	{
		public string GetRecordType()
		{
			return "Baureihe";
		}

		public List<Record> GetDataset()
		{
			// The third SetValue argument names the record type the Id belongs to and equals the
			// string A_HerstellerModell.GetRecordType returns.
			return [
				new Record( name: "BR28-Piko")
	.SetValue("Name",								"BR 218")
	.SetValue("LokTyp",								LokTypen.DieselLok)
		.SetValue("Höchstgeschwindigkeit",			     140)
		.SetValue("LÜP",							     190)
	.SetValue("HerstellerModell",					 A_HerstellerModell.PIKO.Id, "HerstellerModell"),
				new Record( name: "Robel")
	.SetValue("Name",								"Robel")
	.SetValue("LokTyp",								LokTypen.DieselLok)
		.SetValue("Höchstgeschwindigkeit",			     0)
		.SetValue("LÜP",							     0)
	.SetValue("HerstellerModell",					 A_HerstellerModell.Viessmann.Id, "HerstellerModell"),
				new Record( name: "Stopfexpress")
	.SetValue("Name",								"Stopfexpress")
	.SetValue("LokTyp",								LokTypen.DieselLok)
		.SetValue("Höchstgeschwindigkeit",			     0)
		.SetValue("LÜP",							     0)
	.SetValue("HerstellerModell",					 A_HerstellerModell.Viessmann.Id, "HerstellerModell"),
			];
		}
	}
}
