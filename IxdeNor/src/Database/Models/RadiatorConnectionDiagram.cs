using Newtonsoft.Json;
using SQLite;

namespace IxdeNor.Database.Models
{
    public class RadiatorConnectionDiagram
    {
        [PrimaryKey]
        [JsonProperty("id")]
        public string Id { get; set; }

        /// <summary>
        /// Not in the JSON: the model whose "connectionDiagrams" held it.
        /// </summary>
        [Indexed]
        [JsonIgnore]
        public string RadiatorModelId { get; set; }

        /// <summary>
        /// The image's address.
        /// </summary>
        [JsonProperty("image")]
        public string ImageUrl { get; set; }
    }
}
