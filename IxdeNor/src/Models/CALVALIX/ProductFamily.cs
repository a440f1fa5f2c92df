/*
 * Maps product families from JSON. ProductFamily holds one family's codes, name, positioning,
 * type, power range and image. ProductFamilyResponse groups a list of these families under its own
 * id, name and image.
 */
using System;
using Newtonsoft.Json;

namespace IxdeNor.Models.CALVALIX
{
    public class ProductFamily
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        /// <summary>
        /// This is a single int read from the product_families key, unlike the list with the same
        /// JSON name in ProductFamilyResponse.
        /// </summary>
        [JsonProperty("product_families")]
        public int ProductFamilies { get; set; }

        [JsonProperty("family_code")]
        public string FamilyCode { get; set; }

        [JsonProperty("brand_code")]
        public string BrandCode { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("positioning")]
        public string Positioning { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("min_power")]
        public int MinPower { get; set; }

        [JsonProperty("max_power")]
        public int MaxPower { get; set; }

        /// <summary>
        /// Each of these eight properties copies an integer from a two-letter key such as be or pl,
        /// and the model applies no rule to them.
        /// </summary>
        [JsonProperty("be")]
        public int LangBE { get; set; }

        [JsonProperty("nl")]
        public int LangNL { get; set; }

        [JsonProperty("de")]
        public int LangDE { get; set; }

        [JsonProperty("fr")]
        public int LangFR { get; set; }

        [JsonProperty("uk")]
        public int LangUK { get; set; }

        [JsonProperty("it")]
        public int LangIT { get; set; }

        [JsonProperty("dk")]
        public int LangDK { get; set; }

        [JsonProperty("pl")]
        public int LangPL { get; set; }

        /// <summary>
        /// ImagePath is filled from image_path_small, not from image_path as in
        /// ProductFamilyResponse.
        /// </summary>
        [JsonProperty("image_path_small")]
        public string ImagePath { get; set; }
    }

    public class ProductFamilyResponse
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("image_path")]
        public string ImagePath { get; set; }

        [JsonProperty("product_families")]
        public System.Collections.Generic.List<ProductFamily> ProductFamilies { get; set; }
    }
}
