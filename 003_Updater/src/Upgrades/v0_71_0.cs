/*
 * Migrates record data for 0.71.0 in six passes run in a fixed order. Each pass loads all records
 * of one type, turns text fields into relations or restructures keys, saves only the records it
 * changed and logs a count through the window. Order matters where passes share data:
 * UpdateEinlagerungen and UpdateLagerort both rewrite Einlagerung records, and FixOldEinlagerungen
 * reads the Lagerort relations that UpdateLagerort sets earlier in the sequence.
 */
using Shared.Database;

namespace Updater.Upgrades;

public class v0_71_0 : IUpgrade
{
    public async Task Upgrade(UpdateWindow updateWindow)
    {
        await UpdateEinlagerungenLoks(updateWindow);
        await UpdateEinlagerungen(updateWindow);
        await UpdateInstandhaltungAuftrag(updateWindow);
        await UpdateInstandhaltungAuftragSchritt(updateWindow);
        await UpdateLagerort(updateWindow);
        await FixOldEinlagerungen(updateWindow);
    }

    private async Task UpdateEinlagerungenLoks(UpdateWindow updateWindow)
    {
        var count = 0;
        var loks = await Database.LoadRecords("Lok");
        foreach (var lok in loks.Values)
        {
            var updateNeeded = false;
            foreach (var cell in lok.Values)
            {
                // Because && binds tighter than ||, a cell keyed Einlagerung- that is not a
                // relation is always converted. A relation pointing at another type is retargeted.
                // A relation with a null target is left alone.
                if (cell.Key.StartsWith("Einlagerung-") && (cell.Type != "Relation" || cell.Target != "Einlagerung" && cell.Target != null))
                {
                    cell.Type = "Relation";
                    cell.Target = "Einlagerung";
                    updateNeeded = true;
                }
            }

            // Gruppe stored as plain text is replaced by the Gruppe record whose id is that text;
            // cells already holding a relation are skipped.
            if (lok.GetRelationValue("Gruppe") == null && lok.GetTextValue("Gruppe", "") != "")
            {
                lok.SetValue("Gruppe", await Database.LoadRecord("Gruppe", lok.GetTextValue("Gruppe", "")));
                updateNeeded = true;
            }

            if (updateNeeded)
            {
                await Database.SaveRecord(lok);
                count++;
            }
        }

        updateWindow.LogMessage($"Updated {count} Loks");
    }

    private async Task UpdateEinlagerungen(UpdateWindow updateWindow)
    {
        var count = 0;
        var einlagerungen = await Database.LoadRecords("Einlagerung");
        foreach (var einlagerung in einlagerungen.Values)
        {
            // Typ names the record type and RemoteId its id: Typ Lok with RemoteId 17 puts Lok 17
            // into Gegenstand. Both helper fields are then removed, so a record is converted only
            // once.
            if (einlagerung.GetTextValue("RemoteId", "") != "" && einlagerung.GetTextValue("Typ", "") != "")
            {
                einlagerung.SetValue("Gegenstand",await Database.LoadRecord(einlagerung.GetTextValue("Typ", ""), einlagerung.GetTextValue("RemoteId", "")));
                einlagerung.RemoveValue("RemoteId");
                einlagerung.RemoveValue("Typ");
                await Database.SaveRecord(einlagerung);
                count++;
            }
        }
        updateWindow.LogMessage($"Updated {count} Einglagerungen");
    }

    private async Task UpdateInstandhaltungAuftrag(UpdateWindow updateWindow)
    {
        var count = 0;
        var auftraege = await Database.LoadRecords("InstandhaltungAuftrag");
        foreach (var auftrag in auftraege.Values)
        {
            if (auftrag.GetRelationValue("Lok") == null && auftrag.GetTextValue("Lok", "") != "")
            {
                auftrag.SetValue("Lok", await Database.LoadRecord("Lok", auftrag.GetTextValue("Lok", "")));
                await Database.SaveRecord(auftrag);
                count++;
            }
        }

        updateWindow.LogMessage($"Updated {count} InstandhaltungAuftrag");
    }

    private async Task UpdateInstandhaltungAuftragSchritt(UpdateWindow updateWindow)
    {
        var arbeitsschritte = new Dictionary<string, Record>();
        var alleArbeitsschritte = await Database.LoadRecords("InstandhaltungArbeitsschritt");
        foreach (var schritt in alleArbeitsschritte.Values)
        {
            // Work steps are indexed by Name; with duplicate names, the last one loaded wins.
            // Auftrag steps whose text matches no name stay unchanged.
            arbeitsschritte[schritt.GetTextValue("Name", "")] = schritt;
        }

        var count = 0;
        var schritte = await Database.LoadRecords("InstandhaltungAuftragSchritt");
        foreach (var schritt in schritte.Values)
        {
            if (schritt.GetRelationValue("Arbeitsschritt") == null && schritt.GetTextValue("Arbeitsschritt", "") != "" &&
                arbeitsschritte.ContainsKey(schritt.GetTextValue("Arbeitsschritt", "")))
            {
                schritt.SetValue("Arbeitsschritt",
                    arbeitsschritte[schritt.GetTextValue("Arbeitsschritt", "")]);
                await Database.SaveRecord(schritt);
                count++;
            }
        }

        updateWindow.LogMessage($"Updated {count} InstandhaltungAuftragSchritt");
    }

    private async Task UpdateLagerort(UpdateWindow updateWindow)
    {
        var count = 0;
        var einlagerungen = await Database.LoadRecords("Einlagerung");
        foreach (var einlagerung in einlagerungen.Values)
        {
            // A text such as Regal#4 is replaced by the Regal record with id 4; only the parts
            // before the first and second # are used.
            if (einlagerung.GetTextValue("Lagerort", "").Contains("#"))
            {
                var typUndId = einlagerung.GetTextValue("Lagerort", "").Split('#');
                einlagerung.SetValue("Lagerort", await Database.LoadRecord(typUndId[0], typUndId[1]));
                await Database.SaveRecord(einlagerung);
                count++;
            }
        }

        updateWindow.LogMessage($"Updated {count} Lagerorte");
    }

    private async Task FixOldEinlagerungen(UpdateWindow updateWindow)
    {
        var count = 0;
        var gegenstaende = await Database.LoadRecords("Gegenstand");
        foreach (var gegenstand in gegenstaende.Values)
        {
            // Moves a Gegenstand's single Einlagerung cell to a key naming its storage place, for
            // example Einlagerung-Regal#4 for Lagerort Regal 4. This matches the Einlagerung-
            // prefix handled in UpdateEinlagerungenLoks. Records whose Einlagerung has no Lagerort
            // relation are skipped and keep the old key.
            if (gegenstand.GetTextValue("Einlagerung", "") != "")
            {
                Console.WriteLine("Fixing Einlagerung for "+gegenstand.Id);
                var einlagerung = gegenstand.GetRelationValue("Einlagerung");
                if (einlagerung?.GetRelationValue("Lagerort") is not Record lagerort)
                    continue;
                gegenstand.SetValue("Einlagerung-" + lagerort.Typ + "#" + lagerort.Id, einlagerung);
                gegenstand.RemoveValue("Einlagerung");
                await Database.SaveRecord(gegenstand);
                count++;
            }
        }

        updateWindow.LogMessage($"Fixed {count} old Einlagerungen");
    }
}
