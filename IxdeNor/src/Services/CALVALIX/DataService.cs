/*
 * Reads and writes cached meta options (building, room, country and region lists) through a JSON
 * string in Settings, and exposes them as lists for pickers. The Meta property is the shared
 * state: it is read lazily from Settings, kept in a field, and written back whenever it is
 * assigned. Every list getter and the country and region helpers read through Meta, so Meta must
 * already be stored and non-null before any of them is called. JSON helpers return null instead of
 * throwing, and ComputerFloatInfo formats floats with a "." separator whatever the device culture.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using IxdeNor.Helpers.CALVALIX;
using IxdeNor.Models.CALVALIX;
using Region = IxdeNor.Models.CALVALIX.Region;
using Xamarin.Forms;

namespace IxdeNor.Services.CALVALIX
{
    public class DataService
    {
        /// <summary>
        /// Created on first read of ComputerFloatInfo and reused after that.
        /// </summary>
        private static System.Globalization.NumberFormatInfo computerFloatInfo;
        private JsonSerializerTraceWriter traceWriter;
        /// <summary>
        /// Built once by GetDefaultJsonSerializationSettings and then shared by every Deserialize
        /// call that passes no settings of its own.
        /// </summary>
        private JsonSerializerSettings jsonSerializationSettings;
        /// <summary>
        /// In-memory copy of the meta options. A null here makes the Meta getter read Settings
        /// again.
        /// </summary>
        private Meta meta;

        public DataService()
        {

        }

        /// <summary>
        /// Number format whose only change is a "." decimal separator, so numbers written with it
        /// keep one form across device cultures.
        /// </summary>
        public static System.Globalization.NumberFormatInfo ComputerFloatInfo
        {
            get {
                if (computerFloatInfo == null) {
                    computerFloatInfo = new System.Globalization.NumberFormatInfo();
                    computerFloatInfo.NumberDecimalSeparator = ".";
                }

                return computerFloatInfo;
            }
        }

        /// <summary>
        /// For example, 1.5f becomes "1.5" here even when the current culture writes it as "1,5".
        /// </summary>
        public static string ConvertFloatToString(float floatValue)
        {
            return floatValue.ToString(ComputerFloatInfo);
        }


        ApiService ApiService {
            get {
                return App.Current.CALVALIXApiService;
            }
        }

        /// <summary>
        /// The settings object is created on the first call and the same instance is returned after
        /// that. It ignores JSON members that have no matching property and skips null values.
        /// </summary>
        private JsonSerializerSettings GetDefaultJsonSerializationSettings()
        {
            if (traceWriter == null)
            {
                traceWriter = new JsonSerializerTraceWriter();
            }

            if (jsonSerializationSettings == null)
            {
                jsonSerializationSettings = new JsonSerializerSettings
                {
                    MissingMemberHandling = MissingMemberHandling.Ignore,
                    TraceWriter = null,
                    NullValueHandling = NullValueHandling.Ignore
                };
            }

            return jsonSerializationSettings;
        }

        /// <summary>
        /// Returns null for null input and for any exception thrown while parsing, so a caller
        /// cannot tell missing JSON from malformed JSON. The caller's settings, when given, replace
        /// the cached defaults completely rather than being merged with them.
        /// </summary>
        public T Deserialize<T>(string json, JsonSerializerSettings customSerializationSettings = null) where T : class
        {
            if (json == null)
                return default;

            try
            {
                return JsonConvert.DeserializeObject<T>(json, customSerializationSettings == null ? GetDefaultJsonSerializationSettings() : customSerializationSettings);
            }
            catch (Exception)
            {
                return default;
            }
        }

        /// <summary>
        /// Uses Json.NET's default settings, not the cached ones, and returns null if serialization
        /// throws.
        /// </summary>
        public string Serialize(Object serializableObject)
        {
            try {
                return JsonConvert.SerializeObject(serializableObject);
            }
            catch (Exception) {
                return null;
            }
        }

        public Meta Meta
        {
            // A cached value is returned at once. Otherwise the JSON stored under Key_MetaOptions
            // is parsed. Empty or unparsable JSON gives null, and because null is not cached, the
            // next read tries Settings again.
            get {
                if (meta != null) {
                    return meta;
                }

                string metaJson = Settings.GetJson(Constants.Key_MetaOptions);
                if (string.IsNullOrEmpty(metaJson)) {
                    meta = null;
                    return meta;
                }

                try {
                    JsonSerializerSettings jsonSettings = new JsonSerializerSettings
                    {
                        TraceWriter = null,
                        NullValueHandling = NullValueHandling.Ignore
                    };
                    meta = JsonConvert.DeserializeObject<Meta>(metaJson, jsonSettings);
                    return meta;
                }
                catch (Exception) {
                    meta = null;
                    return meta;
                }
            }
            // Writes through: the field and the stored JSON are updated together, and assigning
            // null deletes the stored key, so a later read also returns null.
            set {
                meta = value;
                if (value == null)
                {
                    Settings.Remove(Constants.Key_MetaOptions);
                }
                else {
                    Settings.SetJson(JsonConvert.SerializeObject(value), Constants.Key_MetaOptions);
                }
            }
        }





        /// <summary>
        /// Only a null list is replaced by a new empty one. Otherwise the list held inside Meta is
        /// returned itself, so changes to it change the cached meta. The same holds for the four
        /// getters below.
        /// </summary>
        public List<HeatingRegime> GetHeatingRegimes() {
            List<HeatingRegime> heatingRegimes = Meta.Building.HeatingRegimes; 
            if (heatingRegimes == null) {
                return new List<HeatingRegime>();
            }

            return heatingRegimes;
        }

        public List<Insulation> GetInsulations() {
            List<Insulation> insulations = Meta.Building.Insulations;
            if (insulations == null) {
                return new List<Insulation>();
            }

            return insulations;
        }

        public List<WindowFrame> GetWindowFrames() {
            List<WindowFrame> windowFrames = Meta.Building.WindowFrames;
            if (windowFrames == null) {
                return new List<WindowFrame>();
            }

            return windowFrames;
        }

        public List<WindowGlazing> GetWindowGlazings() {
            List<WindowGlazing> windowGlazings = Meta.Building.WindowGlazings;
            if (windowGlazings == null) {
                return new List<WindowGlazing>();
            }

            return windowGlazings;
        }

        public List<Ventilation> GetVentilations() {
            List<Ventilation> ventilations = Meta.Building.Ventilations;
            if (ventilations == null) {
                return new List<Ventilation>();
            }

            return ventilations;
        }


        /// <summary>
        /// Cast requires every element to be a KeyValueModel and throws InvalidCastException if one
        /// is not. The two getters below work the same way.
        /// </summary>
        public List<KeyValueModel> GetAboveRooms() {
            List<AboveRoom> aboveRooms = Meta.Room.AboveRooms;
            if (aboveRooms == null) {
                return new List<KeyValueModel>();
            }

            return aboveRooms.Cast<KeyValueModel>().ToList();
        }

        public List<KeyValueModel> GetBelowRooms()
        {
            List<BelowRoom> belowRooms = Meta.Room.BelowRooms;
            if (belowRooms == null)
            {
                return new List<KeyValueModel>();
            }

            return belowRooms.Cast<KeyValueModel>().ToList();
        }

        public List<KeyValueModel> GetRoomTypes()
        {
            List<RoomType> roomTypes = Meta.Room.RoomTypes;
            if (roomTypes == null)
            {
                return new List<KeyValueModel>();
            }

            return roomTypes.Cast<KeyValueModel>().ToList();
        }


        /// <summary>
        /// Items in order: all countries, their display values, index of the selected country, its
        /// regions, their display values, index of the selected region, and one region list per
        /// country in the same order as countries.
        /// </summary>
        public Tuple<List<Country>, List<String>, int, List<Region>, List<String>, int, List<List<Region>>> GetCountriesAndRegions() {
            string countryCode = App.Current.Language.CountryCode;

            List<Country> countries = Meta.Building.Countries;
            List<String> countryStrings = countries.Select(x => x.Value).ToList();

            int selectedCountryIndex = 0;
            List<Region> selectedRegions = new List<Region>();
            List<string> selectedCountryRegions = new List<string>();

            int regionIndex = 0;
            List<List<Region>> regions = new List<List<Region>>();

            // A saved country key greater than zero means an earlier choice wins over the language
            // code.
            int savedCountryKey = Settings.GetInt(Constants.Key_SelectedCountry);
            int savedRegionKey = Settings.GetInt(Constants.Key_SelectedRegion);
            for (int i = 0; i < countries.Count; i++) {
                Country country = countries[i];
                
                int countryKey = country.Key;

                // A null region list becomes an empty list here, so regions always has exactly one
                // entry per country.
                if (country.Regions == null) {
                    regions.Add(new List<Region>());
                } else {
                    regions.Add(country.Regions);
                }


                // With a saved country, the region index is the position of the saved region key.
                // If no region matches, the index stays 0. Example: saved country 2 at position 1
                // with region keys [10, 11] and saved region 11 gives country index 1 and region
                // index 1.
                if (savedCountryKey > 0) {
                    if (countryKey == savedCountryKey) {
                        selectedRegions = country.Regions;
                        selectedCountryIndex = i;
                        if (country.Regions != null && country.Regions.Count > 0) {
                            for (int k = 0; k < country.Regions.Count; k++) {
                                if (country.Regions[k].Key == savedRegionKey) {
                                    regionIndex = k;
                                }
                            }
                        }
                    }
                } else {
                    // Without a saved country, the region index is -1 and the country whose key is
                    // tied to the language code is chosen. If no country matches, the country
                    // index stays 0 but the selected regions stay an empty list rather than the
                    // first country's regions.
                    regionIndex = -1;
                    if (countryKey == 1 && countryCode.Equals("be")) {
                        selectedRegions = country.Regions;
                        selectedCountryIndex = i;
                    }
                    else if (countryKey == 2 && countryCode.Equals("nl")) {
                        selectedRegions = country.Regions;
                        selectedCountryIndex = i;
                    }
                    else if (countryKey == 3 && countryCode.Equals("fr")) {
                        selectedRegions = country.Regions;
                        selectedCountryIndex = i;
                    }
                    else if (countryKey == 4 && countryCode.Equals("de")) {
                        selectedRegions = country.Regions;
                        selectedCountryIndex = i;
                    }
                    else if (countryKey == 5 && countryCode.Equals("it")) {
                        selectedRegions = country.Regions;
                        selectedCountryIndex = i;
                    }
                    else if (countryKey == 6 && countryCode.Equals("dk")) {
                        selectedRegions = country.Regions;
                        selectedCountryIndex = i;
                    }
                    else if (countryKey == 7 && countryCode.Equals("pl")) {
                        selectedRegions = country.Regions;
                        selectedCountryIndex = i;
                    }
                }


                // Recomputed on every pass, so only the value from the last pass is kept; it
                // follows whatever country was selected. A null region list for the selected
                // country gives an empty list of names.
                selectedCountryRegions = selectedRegions == null ? new List<string>() : selectedRegions.Select(x => x.Value).ToList();
            }

            Tuple<List<Country>, List<string>, int, List<Region>, List<string>, int, List<List<Region>>> countriesAndRegions = new Tuple<List<Country>, List<string>, int, List<Region>, List<string>, int, List<List<Region>>>(countries, 
                                                                                                                                                                                                                                countryStrings, 
                                                                                                                                                                                                                                selectedCountryIndex, 
                                                                                                                                                                                                                                selectedRegions, 
                                                                                                                                                                                                                                selectedCountryRegions, 
                                                                                                                                                                                                                                regionIndex, 
                                                                                                                                                                                                                                regions);
            return countriesAndRegions;
        }




        /// <summary>
        /// For Country this returns every country's display value; for Region it returns the region
        /// values of the country picked by the language code. Any other type gives an empty list.
        /// </summary>
        public List<string> GetAllValues<T>() {
            Type objType = typeof(T);


            if (objType == typeof(Country)) {
                List<string> countries = new List<string>();
                for (int i = 0; i < Meta.Building.Countries.Count; i++) {
                    Country c = Meta.Building.Countries[i];
                    countries.Add(c.Value);
                }

                return countries;
            } else if (objType == typeof(Region)) {
                List<Country> countries = Meta.Building.Countries;
                if (countries == null || countries.Count == 0)
                {
                    return new List<string>();
                }
                string countryCode = App.Current.Language.CountryCode;
                if (string.IsNullOrEmpty(countryCode)) {
                    return new List<string>();
                }

                // An empty code returned above, so an unrecognised non-empty code falls back to
                // key 2, the same key the "nl" case gives.
                int key = 2;
                switch (countryCode) {
                    case "be":
                        key = 1;
                        break;
                    case "nl":
                        key = 2;
                        break;
                    case "fr":
                        key = 3;
                        break;
                    case "de":
                        key = 4;
                        break;
                    case "it":
                        key = 5;
                        break;
                    case "dk":
                        key = 6;
                        break;
                    case "pl":
                        key = 7;
                        break;
                }

                // Only the first country with the matched key is used. No match gives an empty
                // list, but a matching country with a null Regions list throws below.
                List<Country> countriesFiltered = countries.Where(x => x.Key == key).ToList();
                if (countriesFiltered == null || countriesFiltered.Count == 0) {
                    return new List<string>();
                }
                Country country = countriesFiltered[0];
                List<string> regionsToReturn = new List<string>();
                for (int i = 0; i < country.Regions.Count; i++) {
                    Region r = country.Regions[i];
                    regionsToReturn.Add(r.Value);
                }

                return regionsToReturn;

            }

            return new List<string>();
        }


        /// <summary>
        /// Country gives the first stored country, and Region gives the first region of that
        /// country. Any other type gives null.
        /// </summary>
        public T GetDefault<T>() where T : class {
            Type objType = typeof(T);

            if (objType == typeof(Country)) {
                return DefaultCountry() as T;
            } else if (objType == typeof(Region)) {
                return DefaultRegion(DefaultCountry()) as T;
            }

            return default;
        }

        /// <summary>
        /// Throws if the country list is empty; there is no fallback.
        /// </summary>
        Country DefaultCountry() {
            return Meta.Building.Countries[0];
        }

        /// <summary>
        /// Throws if the country has no regions or a null region list.
        /// </summary>
        Region DefaultRegion(Country country) {
            return country.Regions[0];
        }


    }
}
