/*
 * Tests for RoomData's window properties and its JSON form. The window count and the list of
 * window areas come from the numbered surface_window slots: empty slots are skipped, and a room
 * with no windows still gives one zero area. A room read from service JSON must serialise inside
 * RoomsData under "rooms" and read back unchanged, with "windows" written from the areas.
 */
using System.Collections.Generic;
using IxdeNor.Models.CALVALIX;
using Newtonsoft.Json;
using Xunit;

namespace IxdeNor.Tests.Calvalix
{
    public class RoomDataTests
    {
        [Fact]
        public void WindowsAreTheAreasAboveZeroWithoutGaps()
        {
            // Trace: slot 1 is 0 and is skipped, and slots 2, 4 and 10 hold 2, 1.5 and 3, so the
            // count is 3 and the list keeps slot order without gaps.
            var room = new RoomData { SurfaceWindows1 = 0, SurfaceWindows2 = 2, SurfaceWindows4 = 1.5f, SurfaceWindows10 = 3 };
            Assert.Equal(3, room.NumberOfWindows);
            Assert.Equal(new List<float> { 2, 1.5f, 3 }, room.WindowsValues);

            // The room form always carries surface_window_1, even for a room without windows.
            var noWindows = new RoomData();
            Assert.Equal(0, noWindows.NumberOfWindows);
            Assert.Equal(new List<float> { 0 }, noWindows.WindowsValues);
        }

        [Fact]
        public void ServiceJsonRoundTripsAndWindowsFollowTheAreas()
        {
            // The JSON claims 5 windows but fills only two area slots.
            string json = "{\"id\":7,\"name\":\"Living\",\"room_type\":2,\"above_room\":1,\"below_room\":3,\"surface\":24.5,"
                + "\"height\":2.6,\"length_outside_wall\":8,\"windows\":5,\"surface_window_1\":1.2,\"surface_window_2\":2.5,"
                + "\"heat_demand\":1234.9,\"radiators\":[{\"id\":3,\"power\":900,\"connection_code\":\"0000\",\"accessories\":[]}],"
                + "\"collections\":[{\"id\":4,\"name\":\"Aura\"}]}";
            var room = JsonConvert.DeserializeObject<RoomData>(json);

            // "windows" is derived from the areas, not read.
            Assert.Equal(2, room.NumberOfWindows);
            Assert.Equal(1234.9f, room.HeatDemand);
            Assert.Equal(900, room.Radiators[0].Power);
            Assert.Equal("Aura", room.Collections[0].Name);

            var stored = JsonConvert.SerializeObject(new RoomsData { Rooms = new List<RoomData> { room } });
            var back = JsonConvert.DeserializeObject<RoomsData>(stored).Rooms[0];
            // The serialised forms are compared, so every property that is written must survive
            // the trip.
            Assert.Equal(JsonConvert.SerializeObject(room), JsonConvert.SerializeObject(back));
            // After the round trip "windows" is written as 2, the number of filled slots, not the
            // 5 that was read.
            Assert.Contains("\"windows\":2", stored);
            Assert.StartsWith("{\"rooms\":[", stored);
        }
    }
}
