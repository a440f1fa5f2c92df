using SQLite;

namespace IxdeNor.Database.Models
{
    /// <summary>
    /// Joins models and manuals: one row for each manual listed under a model.
    /// </summary>
    public class RadiatorModelManual
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        [Indexed]
        public string RadiatorModelId { get; set; }

        [Indexed]
        public string RadiatorManualId { get; set; }
    }
}
