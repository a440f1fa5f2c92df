using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace IxdeNor.Models.CALVALIX
{
    /// <summary>
    /// One room of a configuration, as sent to and returned by the service. The JSON names are
    /// the form fields of the room request; the service adds the id, the heat demand it computes,
    /// and the room's radiators and collections.
    /// </summary>
    public class RoomData
    {
        public RoomData()
        {
        }

        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// Option keys from the meta's room lists.
        /// </summary>
        [JsonProperty("room_type")]
        public int RoomType { get; set; }

        [JsonProperty("above_room")]
        public int AboveRoom { get; set; }

        [JsonProperty("below_room")]
        public int BelowRoom { get; set; }

        /// <summary>
        /// Floor area in m², height and outside wall length in m.
        /// </summary>
        [JsonProperty("surface")]
        public float Surface { get; set; }

        [JsonProperty("height")]
        public float Height { get; set; }

        [JsonProperty("length_outside_wall")]
        public float LengthOutsideWall { get; set; }

        /// <summary>
        /// Areas of up to ten windows in m²; 0 means no window in that slot.
        /// </summary>
        [JsonProperty("surface_window_1")]
        public float SurfaceWindows1 { get; set; }

        [JsonProperty("surface_window_2")]
        public float SurfaceWindows2 { get; set; }

        [JsonProperty("surface_window_3")]
        public float SurfaceWindows3 { get; set; }

        [JsonProperty("surface_window_4")]
        public float SurfaceWindows4 { get; set; }

        [JsonProperty("surface_window_5")]
        public float SurfaceWindows5 { get; set; }

        [JsonProperty("surface_window_6")]
        public float SurfaceWindows6 { get; set; }

        [JsonProperty("surface_window_7")]
        public float SurfaceWindows7 { get; set; }

        [JsonProperty("surface_window_8")]
        public float SurfaceWindows8 { get; set; }

        [JsonProperty("surface_window_9")]
        public float SurfaceWindows9 { get; set; }

        [JsonProperty("surface_window_10")]
        public float SurfaceWindows10 { get; set; }

        /// <summary>
        /// The number of slots with an area above 0. It is written to JSON but never read from
        /// it: the window areas alone decide it.
        /// </summary>
        [JsonProperty("windows")]
        public int NumberOfWindows
        {
            get { return AllWindows.Count(x => x > 0); }
        }

        /// <summary>
        /// The areas above 0 in slot order, without gaps; a room without windows gives one 0, so
        /// the room form always carries surface_window_1. For example, slots 0, 2, 0, 1.5 give
        /// 2 and 1.5.
        /// </summary>
        [JsonIgnore]
        public List<float> WindowsValues
        {
            get
            {
                List<float> values = AllWindows.Where(x => x > 0).ToList();
                if (values.Count == 0)
                {
                    values.Add(0);
                }
                return values;
            }
        }

        /// <summary>
        /// Heat demand in W, computed by the service.
        /// </summary>
        [JsonProperty("heat_demand")]
        public float HeatDemand { get; set; }

        [JsonProperty("radiators")]
        public List<Radiator> Radiators { get; set; }

        [JsonProperty("collections")]
        public List<Collection> Collections { get; set; }

        private float[] AllWindows
        {
            get
            {
                return new[] { SurfaceWindows1, SurfaceWindows2, SurfaceWindows3, SurfaceWindows4, SurfaceWindows5,
                    SurfaceWindows6, SurfaceWindows7, SurfaceWindows8, SurfaceWindows9, SurfaceWindows10 };
            }
        }
    }
}
