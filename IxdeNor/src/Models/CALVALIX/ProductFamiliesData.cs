/*
 * A JSON wrapper that exposes the product_families array as a public field for Newtonsoft.Json.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace IxdeNor.Models.CALVALIX
{
    public class ProductFamiliesData
    {
        [JsonProperty("product_families")]
        public List<ProductFamily> ProductFamilies;

        public ProductFamiliesData()
        {
        }
    }
}
