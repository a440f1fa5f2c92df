/*
 * Describes one radiator placed in a room, linked by RoomId. It records the product family,
 * article number, brand, product dimensions, power, color and connection codes, EAN, description
 * and package measures, along with the accessories attached to it.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace IxdeNor.Models.CALVALIX
{
    public class Radiator
    {
        public Radiator()
        {
        }

        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("room_id")]
        public int RoomId { get; set; }

        /// <summary>
        /// Starts as an empty list, so accessories can be added without a null check when the JSON
        /// omits the key. Each Accessory points back to its radiator through RadiatorId.
        /// </summary>
        [JsonProperty("accessories")]
        public List<Accessory> Accessories { get; set; } = new List<Accessory>();

        [JsonProperty("product_family_id")]
        public int ProductFamilyId { get; set; }

        [JsonProperty("article_number")]
        public string ArticleNumber { get; set; }

        [JsonProperty("brand_code")]
        public string BrandCode { get; set; }

        [JsonProperty("product_width")]
        public int ProductWidth { get; set; }

        [JsonProperty("product_height")]
        public int ProductHeight { get; set; }

        [JsonProperty("product_depth")]
        public int ProductDepth { get; set; }

        [JsonProperty("power")]
        public int Power { get; set; }

        [JsonProperty("color_code")]
        public string ColorCode { get; set; }

        [JsonProperty("connection_code")]
        public string ConnectionCode { get; set; }

        [JsonProperty("ean")]
        public string EAN { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        /// <summary>
        /// The package values are double while the product dimensions are int, so package weight
        /// and size can hold fractions.
        /// </summary>
        [JsonProperty("package_weight")]
        public double PackageWeight { get; set; }

        [JsonProperty("package_width")]
        public double PackageWidth { get; set; }

        [JsonProperty("package_height")]
        public double PackageHeight { get; set; }
    }
}
