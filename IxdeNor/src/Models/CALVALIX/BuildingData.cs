/*
 * Carries a configuration's building settings as JSON. The integer choices are insulation, window
 * frame, window glass, ventilation and heating regime. Alongside them are thickness and lambda
 * values for wall, VBG, VBK and roof insulation, the frame UF and glass UG values, and the
 * departure and return temperatures.
 */
using Newtonsoft.Json;

namespace IxdeNor.Models.CALVALIX
{
    public class BuildingData
    {
        /// <summary>
        /// The parameterless constructor lets Newtonsoft.Json create an instance and then fill its
        /// properties through their setters.
        /// </summary>
        public BuildingData()
        {
        }

        [JsonProperty("insulation")]
        public int Insulation { get; set; }

        [JsonProperty("ins_wall_thickness")]
        public int InsulationWallThickness { get; set; }

        /// <summary>
        /// Each thickness is paired with the lambda after it, and the two share the wall, VBG, VBK
        /// or roof prefix in their JSON names.
        /// </summary>
        [JsonProperty("ins_wall_lambda")]
        public float InsulationWallLambda { get; set; }

        [JsonProperty("ins_vbg_thickness")]
        public int InsulationVBGThickness { get; set; }

        [JsonProperty("ins_vbg_lambda")]
        public float InsulationVBGLambda { get; set; }

        [JsonProperty("ins_vbk_thickness")]
        public int InsulationVBKThickness { get; set; }

        [JsonProperty("ins_vbk_lambda")]
        public float InsulationVBKLambda { get; set; }

        [JsonProperty("ins_roof_thickness")]
        public int InsulationRoofThickness { get; set; }

        [JsonProperty("ins_roof_lambda")]
        public float InsulationRoofLambda { get; set; }

        [JsonProperty("windows_frame")]
        public int WindowsFrame { get; set; }

        [JsonProperty("windows_frame_uf")]
        public float WindowsFrameUF { get; set; }

        [JsonProperty("windows_glass")]
        public int WindowsGlass { get; set; }

        [JsonProperty("windows_glass_ug")]
        public float WindowsGlassUG { get; set; }

        [JsonProperty("ventilation")]
        public int Ventilation { get; set; }

        [JsonProperty("heating_regime")]
        public int HeatingRegime { get; set; }

        [JsonProperty("departure_temperature")]
        public int DepartureTemperature { get; set; }

        [JsonProperty("return_temperature")]
        public int ReturnTemperature { get; set; }
    }
}
