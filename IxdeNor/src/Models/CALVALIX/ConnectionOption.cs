/*
 * Describes one connection choice for a product family, linked by ProductFamilyId, with its
 * connection code and image path, as read from the connections list of an options response.
 */
using Newtonsoft.Json;

namespace IxdeNor.Models.CALVALIX
{
    public class ConnectionOption
    {
        public ConnectionOption()
        {
        }

        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("product_family_id")]
        public int ProductFamilyId { get; set; }

        [JsonProperty("connection_code")]
        public string ConnectionCode { get; set; }

        [JsonProperty("image_path")]
        public string ImagePath { get; set; }

    }
}
