/*
 * A record of a type with an id and its cells. The file content is the cells as JSON; a relation
 * cell holds the related record's id, with Type "Relation" and the related type as Target.
 */
using System.Text.Json;

namespace Shared.Database
{
    public class Cell
    {
        public string Key { get; set; } = "";
        public string? Value { get; set; }
        public string Type { get; set; } = "Text";
        public string? Target { get; set; }
    }

    public class Record
    {
        public string Typ { get; set; }
        public string Id { get; set; }
        public List<Cell> Values { get; set; } = [];

        /// <summary>
        /// A record built by name takes the name as its id; content is a stored record's file content.
        /// </summary>
        public Record(string? typ = null, string? id = null, string? content = null, string? name = null)
        {
            Typ = typ ?? "";
            Id = id ?? name ?? "";
            if (content != null) Values = JsonSerializer.Deserialize<List<Cell>>(content) ?? [];
        }

        public string GetContent()
        {
            return JsonSerializer.Serialize(Values);
        }

        public Record SetValue(Cell cell)
        {
            RemoveValue(cell.Key);
            Values.Add(cell);
            return this;
        }

        public Record SetValue(string key, object? value)
        {
            return value is Record record ? SetValue(key, record.Id, record.Typ) : SetValue(new Cell { Key = key, Value = value?.ToString() });
        }

        public Record SetValue(string key, string id, string relationType)
        {
            return SetValue(new Cell { Key = key, Value = id, Type = "Relation", Target = relationType });
        }

        public Record SetValues(Record record)
        {
            foreach (var cell in record.Values) SetValue(cell);
            return this;
        }

        public string GetTextValue(string key, string defaultValue)
        {
            return Values.FirstOrDefault(c => c.Key == key)?.Value ?? defaultValue;
        }

        /// <summary>
        /// Loads the related record from the database; null when the cell is no relation.
        /// </summary>
        public Record? GetRelationValue(string key)
        {
            var cell = Values.FirstOrDefault(c => c.Key == key && c.Type == "Relation" && c.Target != null && c.Value != null);
            return cell == null ? null : Task.Run(() => Database.LoadRecord(cell.Target!, cell.Value!)).GetAwaiter().GetResult();
        }

        public void RemoveValue(string key)
        {
            Values.RemoveAll(c => c.Key == key);
        }
    }
}
