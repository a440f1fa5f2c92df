/*
 * Groups the color and connection choices found under the colors and connections keys of one JSON
 * object.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace IxdeNor.Models.CALVALIX
{
    public class OptionsResponse
    {
        public OptionsResponse()
        {
        }

        [JsonProperty("colors")]
        public List<ColorOption> Colors { get; set; }

        [JsonProperty("connections")]
        public List<ConnectionOption> Connections { get; set; }
    }
}
