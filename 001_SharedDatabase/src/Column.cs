/*
 * Column and value names kept as string constants, each value spelled exactly like its identifier.
 */
namespace Shared.Database
{
    public class Column
    {
        public const string Name = "Name";
        public const string Beschreibung = "Beschreibung";
        public const string Hinweis = "Hinweis";
    }

    public class LokTypen
    {
        public const string DieselLok = "DieselLok";
    }
}
