/*
 * A JSON wrapper that exposes the collections array as a public field for Newtonsoft.Json to fill.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace IxdeNor.Models.CALVALIX
{
    public class CollectionsData
    {
        [JsonProperty("collections")]
        public List<Collection> Collections;

        public CollectionsData()
        {
        }
    }
}
