/*
 * Picks the app language from the platform-supplied system culture. It falls back first to the
 * bare language code, then to English.
 */
using System.Globalization;
using Xamarin.Forms;
using IxdeNor.Helpers;

namespace IxdeNor.Dependencies {
    public abstract class Localization {
        public static Localization Instance => DependencyService.Get<Localization>();

        public AppLanguage AppLanguage {
            get {
                var appLanguage = new AppLanguage(SystemLanguage);
                if(appLanguage.IsSupported)
                    return appLanguage;
                // Retries with the region part dropped, for example when a supported language is
                // set with an unsupported region.
                appLanguage = new AppLanguage(appLanguage.LanguageCode, null);
                if(appLanguage.IsSupported)
                    return appLanguage;
                return new AppLanguage("en", null);
            }
        }

        protected abstract CultureInfo SystemLanguage { get; }
    }
}
