/*
 * Checks AppLanguage in several ways: how a system culture reported by the Localization dependency
 * falls back to a supported language and country, how a missing country is filled in and codes are
 * lower-cased, what equality and the hash compare, and which modules each language supports.
 * SystemLocalization overrides SystemLanguage so that a test can feed any culture name into
 * AppLanguage.
 */
using System.Globalization;
using System.Linq;
using IxdeNor.Helpers;
using Xunit;

namespace IxdeNor.Tests.MainApp
{
    public class AppLanguageTests
    {
        class SystemLocalization : Dependencies.Localization
        {
            readonly CultureInfo culture;

            public SystemLocalization(string name)
            {
                culture = new CultureInfo(name);
            }

            protected override CultureInfo SystemLanguage => culture;
        }

        [Theory]
        [InlineData("nl-BE", "nl-BE")] // supported as it is
        [InlineData("de-AT", "de-DE")] // the region drops, the language's own country is taken
        [InlineData("da", "da-DK")]    // no own country: the language's first one
        [InlineData("en-US", "en-GB")]
        [InlineData("ja-JP", "en-GB")] // unsupported language: English
        public void SystemLanguageFallsBackToASupportedOne(string system, string expected)
        {
            var language = new SystemLocalization(system).AppLanguage;

            Assert.True(language.IsSupported);
            // ToString and the culture name both use the language-country form, such as de-DE.
            Assert.Equal(expected, language.ToString());
            Assert.Equal(expected, language.CultureInfo.Name);
        }

        [Fact]
        public void NullCountryIsResolvedAndCodesAreLowerCase()
        {
            // Codes are lower-cased even for an unsupported language, and its missing country
            // becomes gb.
            var unsupported = new AppLanguage("JA", null);
            Assert.False(unsupported.IsSupported);
            Assert.Equal("ja", unsupported.LanguageCode);
            Assert.Equal("gb", unsupported.CountryCode);
            Assert.False(unsupported.IsModuleSupported(Module.Collections));

            // A culture without a region takes the language's own country, fr for French.
            var french = new AppLanguage(new CultureInfo("fr"));
            Assert.Equal("fr", french.CountryCode);
            Assert.Equal("France", french.NativeCountryName);
            // When the language and country codes match, the site path is just the language, fr;
            // otherwise it is language-country, such as nl-be below.
            Assert.Equal("fr", french.SiteLanguagePath);
        }

        [Fact]
        public void EqualityUsesLanguageAndCountry()
        {
            var belgianDutch = new AppLanguage("NL", "BE");
            Assert.Equal(belgianDutch, new AppLanguage(new CultureInfo("nl-BE")));
            // Case does not change the hash either.
            Assert.Equal(belgianDutch.GetHashCode(), new AppLanguage("nl", "be").GetHashCode());
            Assert.NotEqual(belgianDutch, new AppLanguage("fr", "be"));
            // Dutch with no country is not equal to Dutch in Belgium.
            Assert.NotEqual(belgianDutch, new AppLanguage("nl", null));
            Assert.Contains(belgianDutch, AppLanguage.SupportedLanguages.Cast<AppLanguage>());
            Assert.Equal("nl-be", belgianDutch.SiteLanguagePath);
        }

        [Fact]
        public void ConfiguratorOnlyInItsCountries()
        {
            // The configurator depends on the country: da-dk has it, and en-gb does not while it
            // still has manuals.
            Assert.True(new AppLanguage("da", "dk").IsModuleSupported(Module.ProductConfigurator));
            var english = new AppLanguage("en", "gb");
            Assert.False(english.IsModuleSupported(Module.ProductConfigurator));
            Assert.True(english.IsModuleSupported(Module.Manuals));
        }
    }
}
