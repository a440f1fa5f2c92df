using System.Collections.Generic;
using Newtonsoft.Json;
using SQLite;

namespace IxdeNor.Database.Models
{
    /// <summary>
    /// A collection as the manuals list gives it (an element of "radiators"), and its row in the
    /// manuals database.
    /// </summary>
    public class RadiatorCollection
    {
        [PrimaryKey]
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// Marks the chosen row of a picker; neither stored nor sent.
        /// </summary>
        [Ignore]
        [JsonIgnore]
        public bool Current { get; set; }

        /// <summary>
        /// Filled from the JSON; in the database each model keeps its collection's Id.
        /// </summary>
        [Ignore]
        [JsonProperty("models")]
        public List<RadiatorModel> Models { get; set; }
    }
}
