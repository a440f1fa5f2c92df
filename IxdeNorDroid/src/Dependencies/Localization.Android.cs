using System.Globalization;
using Java.Util;
using IxdeNor.Dependencies;
using IxdeNor.Helpers;

namespace IxdeNor.Droid.Dependencies
{
    /// <summary>
    /// Maps the Android default locale to a .NET culture, falling back to the language alone and
    /// then to English.
    /// </summary>
    public class Localization : IxdeNor.Dependencies.Localization
    {
        protected override CultureInfo SystemLanguage
        {
            get
            {
                var androidLocale = Locale.Default;

                // Android writes locales with an underscore, for example "de_CH", while .NET
                // expects "de-CH".
                var androidLanguage = AndroidToDotnetLanguage(androidLocale.ToString().Replace("_", "-"));

                CultureInfo ci = null;

                try
                {
                    // This code can throw an exception if the string is not in the right format, or if it's an unsupported culture
                    ci = new CultureInfo(androidLanguage);
                }
                catch (CultureNotFoundException)
                {
                    try
                    {
                        // Second attempt uses just the language part, so an unknown region still
                        // picks its language.
                        ci = new CultureInfo(ToDotnetFallbackLanguage(new PlatformCulture(androidLanguage)));
                    }
                    catch (CultureNotFoundException)
                    {
                        ci = new CultureInfo("en");
                    }
                }

                return ci;
            }
        }

        /// <summary>
        /// Android codes with no .NET culture of the same name are rewritten before lookup.
        /// </summary>
        private string AndroidToDotnetLanguage(string androidLanguage)
        {
            var netLanguage = androidLanguage;
            //certain languages need to be converted to CultureInfo equivalent
            switch (androidLanguage)
            {
                case "ms-BN":   // "Malaysian (Brunei)" not supported .NET culture
                case "ms-MY":   // "Malaysian (Malaysia)" not supported .NET culture
                case "ms-SG":   // "Malaysian (Singapore)" not supported .NET culture
                    netLanguage = "ms"; // closest supported
                    break;
                case "in-ID":  // "Indonesian (Indonesia)" has different code in  .NET
                    netLanguage = "id-ID"; // correct code for .NET
                    break;
                case "gsw-CH": // "Schwiizertüütsch (Swiss German)" not supported .NET culture
                    netLanguage = "de-CH"; // closest supported
                    break;
            }
            return netLanguage;
        }

        private string ToDotnetFallbackLanguage(PlatformCulture platCulture)
        {
            // Only "gsw" needs a mapped replacement; all other languages pass through unchanged.
            var netLanguage = platCulture.LanguageCode; // use the first part of the identifier (two chars, usually);
            switch (platCulture.LanguageCode)
            {
                case "gsw":
                    netLanguage = "de-CH";  // equivalent to German (Switzerland) for this app
                    break;

            }
            return netLanguage;
        }
    }
}
