/*
 * Defines an integer key and string value pair read from JSON. One empty subclass is derived per
 * option list, so each list in Building, Room and Country has its own element type. Only Country
 * adds data: its nested list of Region entries.
 */
using Newtonsoft.Json;

namespace IxdeNor.Models.CALVALIX
{
    public class KeyValueModel
    {
        [JsonProperty("key")]
        public int Key { get; set; }

        [JsonProperty("value")]
        public string Value { get; set; }
    }

    public class HeatingRegime : KeyValueModel
    {
        public HeatingRegime()
        {
        }
    }

    public class Insulation : KeyValueModel
    {
        public Insulation()
        {
        }
    }

    public class Ventilation : KeyValueModel
    {
        public Ventilation()
        {
        }
    }

    public class WindowFrame : KeyValueModel
    {
        public WindowFrame()
        {
        }
    }

    public class WindowGlazing : KeyValueModel
    {
        public WindowGlazing()
        {
        }
    }

    public class RoomType : KeyValueModel
    {
        public RoomType()
        {
        }
    }

    public class AboveRoom : KeyValueModel
    {
        public AboveRoom()
        {
        }
    }

    public class BelowRoom : KeyValueModel
    {
        public BelowRoom()
        {
        }
    }

    public class Region : KeyValueModel
    {
        public Region()
        {
        }
    }

    public class Country : KeyValueModel
    {
        public Country()
        {
        }

        /// <summary>
        /// Regions is read from each country's own JSON object, so every country carries its own
        /// region list, which is null when the key is absent.
        /// </summary>
        [JsonProperty("regions")]
        public System.Collections.Generic.List<Region> Regions { get; set; }
    }
}
