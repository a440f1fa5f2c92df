using Newtonsoft.Json;
using System.Collections.Generic;

namespace IxdeNor.Models.CALVALIX
{
    /// <summary>
    /// The rooms of the current configuration as they are stored locally. Rooms stays null until
    /// a list is assigned.
    /// </summary>
    public class RoomsData
    {
        [JsonProperty("rooms")]
        public List<RoomData> Rooms { get; set; }

        public RoomsData()
        {
        }
    }
}
