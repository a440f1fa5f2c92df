using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace IxdeNor.Helpers
{
    /// <summary>
    /// A language and country pair the app offers. Codes are kept in lower case, e.g. "nl" and
    /// "be"; the country code is never null, since a missing one is resolved from the supported
    /// list.
    /// </summary>
    public class AppLanguage
    {
        /// <summary>
        /// The markets of the website and the product catalogue, in the order the country picker
        /// shows them. SiteLanguagePath is the website's path segment: the language alone in its
        /// own country, language and country where the language is shared.
        /// </summary>
        static readonly List<AppLanguage> supportedLanguages = new List<AppLanguage>
        {
            new AppLanguage("nl", "be", "België", "nl-be"),
            new AppLanguage("fr", "be", "Belgique", "fr-be"),
            new AppLanguage("da", "dk", "Danmark", "da"),
            new AppLanguage("de", "de", "Deutschland", "de"),
            new AppLanguage("fr", "fr", "France", "fr"),
            new AppLanguage("it", "it", "Italia", "it"),
            new AppLanguage("nl", "nl", "Nederland", "nl"),
            new AppLanguage("pl", "pl", "Polska", "pl"),
            new AppLanguage("en", "gb", "United Kingdom", "en"),
        };

        /// <summary>
        /// The countries the product configurator knows (its country keys 1 to 7).
        /// </summary>
        static readonly string[] productConfiguratorCountries = { "be", "nl", "fr", "de", "it", "dk", "pl" };

        public static ICollection SupportedLanguages => supportedLanguages.AsReadOnly();

        public string LanguageCode { get; }

        public string CountryCode { get; }

        /// <summary>
        /// Null when the pair is not supported.
        /// </summary>
        public string NativeCountryName { get; }

        /// <summary>
        /// Null when the pair is not supported.
        /// </summary>
        public string SiteLanguagePath { get; }

        public bool IsSupported { get; }

        public CultureInfo CultureInfo => new CultureInfo(LanguageCode + "-" + CountryCode.ToUpperInvariant());

        /// <summary>
        /// Takes the culture's language and region; a neutral culture such as "de" has no region,
        /// so its country is resolved like a null country.
        /// </summary>
        public AppLanguage(CultureInfo cultureInfo)
            : this(cultureInfo.TwoLetterISOLanguageName, RegionOf(cultureInfo))
        {
        }

        /// <summary>
        /// A null country becomes the language's own country when it is supported there (e.g.
        /// "nl" gives the Netherlands), else the first supported country of the language, else
        /// the country of English.
        /// </summary>
        public AppLanguage(string languageCode, string countryCode)
        {
            LanguageCode = languageCode?.ToLowerInvariant();
            CountryCode = countryCode?.ToLowerInvariant() ?? ResolveCountry(LanguageCode);

            var supported = supportedLanguages.FirstOrDefault(l => l.LanguageCode == LanguageCode && l.CountryCode == CountryCode);
            IsSupported = supported != null;
            NativeCountryName = supported?.NativeCountryName;
            SiteLanguagePath = supported?.SiteLanguagePath;
        }

        AppLanguage(string languageCode, string countryCode, string nativeCountryName, string siteLanguagePath)
        {
            LanguageCode = languageCode;
            CountryCode = countryCode;
            NativeCountryName = nativeCountryName;
            SiteLanguagePath = siteLanguagePath;
            IsSupported = true;
        }

        public bool IsModuleSupported(Module module)
        {
            if (!IsSupported)
                return false;

            switch (module)
            {
                case Module.ProductConfigurator:
                    return productConfiguratorCountries.Contains(CountryCode);
                default:
                    return true;
            }
        }

        /// <summary>
        /// Also the stored form, e.g. "nl-BE", which Settings reads back.
        /// </summary>
        public override string ToString()
        {
            return LanguageCode + "-" + CountryCode.ToUpperInvariant();
        }

        public override bool Equals(object obj)
        {
            var language = obj as AppLanguage;

            return (language != null) && (this.LanguageCode == language.LanguageCode) && (this.CountryCode == language.CountryCode);
        }

        public override int GetHashCode()
        {
            var hashCode = -1812456930;
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(LanguageCode);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(CountryCode);
            return hashCode;
        }

        static string RegionOf(CultureInfo cultureInfo)
        {
            // "de-CH" and "zh-Hans-CN" end with the region; "de" has none.
            var parts = cultureInfo.Name.Split('-');
            return parts.Length > 1 ? parts[parts.Length - 1] : null;
        }

        static string ResolveCountry(string languageCode)
        {
            var sameLanguage = supportedLanguages.Where(l => l.LanguageCode == languageCode).ToList();
            var resolved = sameLanguage.FirstOrDefault(l => l.CountryCode == languageCode)
                ?? sameLanguage.FirstOrDefault()
                ?? supportedLanguages.First(l => l.LanguageCode == "en");
            return resolved.CountryCode;
        }
    }
}
