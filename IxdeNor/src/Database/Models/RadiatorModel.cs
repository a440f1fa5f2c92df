using System.Collections.Generic;
using Newtonsoft.Json;
using SQLite;

namespace IxdeNor.Database.Models
{
    public class RadiatorModel
    {
        [PrimaryKey]
        [JsonProperty("id")]
        public string Id { get; set; }

        /// <summary>
        /// Not in the JSON: the model's place in "models" of its collection.
        /// </summary>
        [Indexed]
        [JsonIgnore]
        public string RadiatorCollectionId { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// Marks the chosen row of a picker; neither stored nor sent.
        /// </summary>
        [Ignore]
        [JsonIgnore]
        public bool Current { get; set; }

        /// <summary>
        /// In the database through RadiatorModelManual, since models can share a manual.
        /// </summary>
        [Ignore]
        [JsonProperty("manuals")]
        public List<RadiatorManual> Manuals { get; set; }

        [Ignore]
        [JsonProperty("connectionDiagrams")]
        public List<RadiatorConnectionDiagram> ConnectionDiagrams { get; set; }
    }
}
