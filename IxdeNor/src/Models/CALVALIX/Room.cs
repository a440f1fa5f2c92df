/*
 * Holds room option lists read from JSON: room types, and the choices for the room above and
 * below.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace IxdeNor.Models.CALVALIX
{
    public class Room
    {
        [JsonProperty("room_type")]
        public List<RoomType> RoomTypes { get; set; }

        [JsonProperty("above_room")]
        public List<AboveRoom> AboveRooms { get; set; }

        [JsonProperty("below_room")]
        public List<BelowRoom> BelowRooms { get; set; }
    }
}
