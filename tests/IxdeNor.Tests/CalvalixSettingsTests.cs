/*
 * Checks the CALVALIX settings wrapper over Xamarin.Essentials Preferences: keys are stored with
 * the calvalix_ prefix, values survive a reload, and marker values leave earlier values in place.
 * The constructor gives each test a fresh preferences folder under the temp path, so tests share
 * no stored values.
 */
using System;
using System.IO;
using IxdeNor.Helpers.CALVALIX;
using Xamarin.Essentials;
using Xunit;

namespace IxdeNor.Tests
{
    [Collection("Phone")]
    public class CalvalixSettingsTests
    {
        public CalvalixSettingsTests()
        {
            Preferences.Folder = Path.Combine(Path.GetTempPath(), "ixdenor-tests-" + Guid.NewGuid().ToString("N"));
        }

        [Fact]
        public void ValuesArePrefixedAndPersisted()
        {
            Settings.Set("abc", "token");
            Settings.Set(7, "count");
            Assert.Equal("abc", Preferences.Get("calvalix_token", null));
            // Reloading from the file gives the same values.
            Preferences.Folder = Preferences.Folder;
            Assert.Equal("abc", Settings.GetString("token"));
            Assert.Equal(7, Settings.GetInt("count"));
            Settings.Remove("token");
            Assert.Equal(string.Empty, Settings.GetString("token"));
        }

        [Fact]
        public void MarkerValuesAreNeverStored()
        {
            Settings.Set("kept", "name");
            // Whitespace, and -1 for an int, leave the earlier value; -1 as a double leaves the
            // unset default of 0.
            Settings.Set("  ", "name");
            Settings.Set(5, "number");
            Settings.Set(-1, "number");
            Settings.Set(-1d, "double");
            Settings.SetJson("", "json");
            Assert.Equal("kept", Settings.GetString("name"));
            Assert.Equal(5, Settings.GetInt("number"));
            Assert.Equal(0d, Settings.GetDouble("double"));
            // SetJson with an empty string still creates the prefixed key.
            Assert.True(Preferences.ContainsKey("calvalix_json"));
            // Keys never set read as DateTime.MinValue and false.
            Assert.Equal(DateTime.MinValue, Settings.GetDateTime("never"));
            Assert.False(Settings.GetBool("never"));
        }
    }
}
