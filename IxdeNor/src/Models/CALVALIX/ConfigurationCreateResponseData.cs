/*
 * Reads the id, code and name of a configuration from JSON. Its parameterless constructor lets
 * Newtonsoft.Json create it.
 */
using Newtonsoft.Json;

namespace IxdeNor.Models.CALVALIX
{
    public class ConfigurationCreateResponseData
    {
        public ConfigurationCreateResponseData()
        {
        }

        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("code")]
        public string Code { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }
    }
}
