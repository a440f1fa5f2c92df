/*
 * Maps a configuration's id, language, name and code from JSON. It has the same fields as the
 * create response, plus language.
 */
using Newtonsoft.Json;

namespace IxdeNor.Models.CALVALIX
{
    public class ConfigurationData
    {
        public ConfigurationData()
        {
        }

        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("language")]
        public string Language { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("code")]
        public string Code { get; set; }
    }
}
