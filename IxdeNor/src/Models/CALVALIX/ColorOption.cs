/*
 * Describes one color choice for a product family, with its color code, display name and image
 * path, as read from the colors list of an options response.
 */
using Newtonsoft.Json;

namespace IxdeNor.Models.CALVALIX
{
    public class ColorOption
    {
        public ColorOption()
        {
        }

        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("product_family")]
        public int ProductFamily { get; set; }

        [JsonProperty("color_code")]
        public string ColorCode { get; set; }

        [JsonProperty("image_path")]
        public string ImagePath { get; set; }

        [JsonProperty("color_name")]
        public string ColorName { get; set; }
    }
}
