/*
 * Holds the lists of selectable building options: countries with their regions, insulation, window
 * frames, glazing, ventilation and heating regimes. Each entry is a key/value item read from the
 * building object inside the login options.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace IxdeNor.Models.CALVALIX
{
    public class Building
    {
        [JsonProperty("countries")]
        public List<Country> Countries { get; set; }

        [JsonProperty("insulation")]
        public List<Insulation> Insulations { get; set; }

        [JsonProperty("windows_frame")]
        public List<WindowFrame> WindowFrames { get; set; }

        [JsonProperty("windows_glass")]
        public List<WindowGlazing> WindowGlazings { get; set; }

        [JsonProperty("ventilation")]
        public List<Ventilation> Ventilations { get; set; }

        [JsonProperty("heating_regime")]
        public List<HeatingRegime> HeatingRegimes { get; set; }
    }
}
