/*
 * Checks the main app's Settings stored through Preferences. The chosen language and the favourite
 * radiator models survive a reload and are cleared by assigning null, and website links are built
 * from IXDENOR_WEBSITE_URL and the language's path. Each test gets a fresh preferences folder, and
 * Dispose restores the environment variable that one test changes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using IxdeNor.Helpers;
using IxdeNor.Models;
using Xamarin.Essentials;
using Xunit;

namespace IxdeNor.Tests.MainApp
{
    [Collection("Phone")]
    public class SettingsTests : IDisposable
    {
        readonly string websiteUrl = Environment.GetEnvironmentVariable("IXDENOR_WEBSITE_URL");

        public SettingsTests()
        {
            Preferences.Folder = Path.Combine(Path.GetTempPath(), "ixdenor-tests-" + Guid.NewGuid().ToString("N"));
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("IXDENOR_WEBSITE_URL", websiteUrl);
        }

        [Fact]
        public void LanguageIsStoredAndReadBack()
        {
            // Nothing is stored yet in the fresh folder, so there is no language.
            Assert.Null(Settings.Language);

            Settings.Language = new AppLanguage("fr", "be");
            // Assigning the folder again reloads the stored values from file.
            Preferences.Folder = Preferences.Folder;
            Assert.Equal(new AppLanguage("fr", "be"), Settings.Language);
            Assert.True(Settings.Language.IsSupported);

            Settings.Language = null;
            Assert.Null(Settings.Language);
        }

        [Fact]
        public void FavoriteModelsAreStoredAndCleared()
        {
            Assert.Empty(Settings.FavoriteRadiatorModels);

            // The list from the getter is changed and then assigned back; the list is stored only
            // when it is assigned.
            var favorites = Settings.FavoriteRadiatorModels;
            favorites.Add(new RadiatorModelBasics("m1", "Model one", "http://127.0.0.1/m1.jpg"));
            Settings.FavoriteRadiatorModels = favorites;
            Preferences.Folder = Preferences.Folder;

            var stored = Assert.Single(Settings.FavoriteRadiatorModels);
            Assert.Equal("m1", stored.Id);
            Assert.Equal("http://127.0.0.1/m1.jpg", stored.ImageUrl);

            // After null is assigned, reading gives an empty list rather than null.
            Settings.FavoriteRadiatorModels = null;
            Assert.Empty(Settings.FavoriteRadiatorModels);
        }

        [Fact]
        public void WebsiteLinksFollowTheSettingAndTheLanguage()
        {
            Settings.Language = new AppLanguage("nl", "be");

            Environment.SetEnvironmentVariable("IXDENOR_WEBSITE_URL", "http://127.0.0.1:5000/");
            // A base ending in a slash is joined with the language path nl-be without a doubled
            // slash.
            Assert.Equal("http://127.0.0.1:5000/nl-be/dealer-locator", WebsiteUrls.GetDealerLocatorUrl());
            Assert.Equal("http://127.0.0.1:5000/nl-be", WebsiteUrls.GetInfoWebsiteUrl());

            // With the variable unset, links use the built-in site address.
            Environment.SetEnvironmentVariable("IXDENOR_WEBSITE_URL", null);
            Assert.Equal("https://zenmerex.eu/nl-be", WebsiteUrls.GetInfoWebsiteUrl());
        }
    }
}
