/*
 * A generic JSON envelope that pairs a status string with a result payload of type T.
 */
using IxdeNor.Helpers.CALVALIX;
using IxdeNor.Services.CALVALIX;
using Newtonsoft.Json;

namespace IxdeNor.Models.CALVALIX
{
    public class ApiResponse<T>
    {
        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("result")]
        public T Result { get; set; }
    }
}
