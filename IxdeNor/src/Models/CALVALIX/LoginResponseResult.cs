/*
 * Reads a login result's id, its token, and the options object, which is mapped into Meta and
 * holds the building and room option lists.
 */
using Newtonsoft.Json;

namespace IxdeNor.Models.CALVALIX
{
    public class LoginResponseResult
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("token")]
        public string Token { get; set; }

        [JsonProperty("options")]
        public Meta Meta { get; set; }
    }

    public class Meta
    {
        [JsonProperty("building")]
        public Building Building { get; set; }

        [JsonProperty("room")]
        public Room Room { get; set; }

    }
}
