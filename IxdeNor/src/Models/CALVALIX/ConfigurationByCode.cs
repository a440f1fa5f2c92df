/*
 * Holds a configuration's rooms and building. When the JSON omits them, Rooms remains an empty
 * list but Building stays null.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace IxdeNor.Models.CALVALIX
{
    public class ConfigurationByCode
    {
        [JsonProperty("rooms")]
        public List<RoomData> Rooms { get; set; } = new List<RoomData>();

        [JsonProperty("building")]
        public BuildingData Building;

        public ConfigurationByCode() { }
    }
}
