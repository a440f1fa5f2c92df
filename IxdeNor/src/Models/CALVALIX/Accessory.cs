/*
 * Describes one accessory read from JSON and tied to a radiator by RadiatorId. The JsonIgnore
 * properties return fixed resource strings and a line color for display and take no part in
 * serialization.
 */
using Newtonsoft.Json;
using Xamarin.Forms;
using IxdeNor.Helpers.CALVALIX;
using IxdeNor.Resources.CALVALIX;

namespace IxdeNor.Models.CALVALIX
{
    public class Accessory
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("radiator_id")]
        public int RadiatorId { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("article_number")]
        public string ArticleNumber { get; set; }

        [JsonIgnore]
        public string NameDescription { get => CALVALIXResources.Name; }

        [JsonIgnore]
        public string ArticleNumberDescription { get => CALVALIXResources.ArticleNumber; }

        [JsonIgnore]
        public Color UpperLineColor { get => Colors.LightLineColor; }
    }
}
