using System.Collections.Generic;
using Newtonsoft.Json;
using Xamarin.Essentials;
using IxdeNor.Models;

namespace IxdeNor.Helpers
{
    /// <summary>
    /// The main app's saved choices. Keys carry the "app_" prefix, apart from the "calvalix_"
    /// ones of the configurator.
    /// </summary>
    public static class Settings
    {
        const string LanguageKey = "app_language";
        const string FavoriteRadiatorModelsKey = "app_favorite_radiator_models";

        /// <summary>
        /// Null until a language has been saved. Stored as AppLanguage.ToString, e.g. "nl-BE";
        /// setting null removes it.
        /// </summary>
        public static AppLanguage Language
        {
            get
            {
                var value = Preferences.Get(LanguageKey, null);
                if (string.IsNullOrEmpty(value))
                    return null;

                // A value without a country ("nl") resolves it as AppLanguage does for null.
                var parts = value.Split('-');
                return new AppLanguage(parts[0], parts.Length > 1 ? parts[1] : null);
            }
            set
            {
                Preferences.Set(LanguageKey, value?.ToString());
            }
        }

        /// <summary>
        /// A copy of the saved list, empty when none is saved: change it and set it again to
        /// save. Setting null removes the list.
        /// </summary>
        public static List<RadiatorModelBasics> FavoriteRadiatorModels
        {
            get
            {
                var json = Preferences.Get(FavoriteRadiatorModelsKey, null);
                if (string.IsNullOrEmpty(json))
                    return new List<RadiatorModelBasics>();

                return JsonConvert.DeserializeObject<List<RadiatorModelBasics>>(json);
            }
            set
            {
                Preferences.Set(FavoriteRadiatorModelsKey, value == null ? null : JsonConvert.SerializeObject(value));
            }
        }
    }
}
