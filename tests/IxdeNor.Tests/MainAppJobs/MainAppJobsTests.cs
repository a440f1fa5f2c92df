/*
 * Drives the whole app through the Phone harness, one user job per test: each test calls Start to
 * build a fresh data folder and a new App, then taps, switches tabs or opens URLs, and checks the
 * rendered screen text, the URIs handed to the system and the analytics lines in phone.Log. Start
 * keeps the phone in a field so Dispose can release it after every test. The class joins the
 * "Phone" collection, so its tests run one at a time while they change static state such as
 * Preferences.Folder, AppResources' resource manager and the culture of both resource classes.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Module = IxdeNor.Helpers.Module;
using System.Resources;
using IxdeNor.Helpers;
using IxdeNor.Models;
using IxdeNor.Platform;
using IxdeNor.Resources;
using IxdeNor.Tests.Server;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xunit;

namespace IxdeNor.Tests.MainAppJobs
{
    /// <summary>The main app's jobs, run from the start on the stand-in phone as a user runs them.</summary>
    [Collection("Phone")]
    public class MainAppJobsTests : IClassFixture<ServerFixture>, IDisposable
    {
        /// <summary>
        /// Set by Start and disposed after each test; it stays null when a test fails before Start,
        /// which is why Dispose uses the null-conditional call.
        /// </summary>
        Phone phone;

        public void Dispose()
        {
            phone?.Dispose();
        }

        /// <summary>Starts the app on a phone with a fresh data folder, where savedLanguage (if any) was saved before.</summary>
        Phone Start(string systemCulture = "en-GB", string platform = "Android", string savedLanguage = null, bool calvalixInstalled = false)
        {
            // A unique folder per call (a GUID without dashes), so no saved setting leaks from one
            // test into the next.
            var folder = Path.Combine(Path.GetTempPath(), "ixdenor-jobs-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // Preferences must point at the new folder before the language is saved, or
            // app_language would be written into the previous test's folder; both steps come
            // before Phone.Start so the App reads the saved value when it is built.
            Preferences.Folder = folder;
            if (savedLanguage != null)
                Preferences.Set("app_language", savedLanguage);
            // The version string is fixed here so the Info tab can be checked against a known
            // value.
            phone = Phone.Start(() => new App(), new PhoneOptions
            {
                DataFolder = folder,
                Output = null,
                RuntimePlatform = platform,
                SystemCulture = systemCulture,
                AppVersion = "2.1.0-beta-42",
                CalvalixAppInstalled = calvalixInstalled,
                Timeout = TimeSpan.FromSeconds(5),
            });
            return phone;
        }

        /// <summary>
        /// Counts the pages on the main page's navigation stack, read inside phone.Run; the tests
        /// expect 2 once a single page has been pushed over home.
        /// </summary>
        int StackDepth => phone.Run(() => phone.App.MainPage.Navigation.NavigationStack.Count);

        // The saved language wins; an unsupported one, or none, gives the phone's system language
        // through Localization's fallback.
        [Theory]
        [InlineData(null, "en-GB", "en-GB", "United Kingdom")]
        [InlineData(null, "de-AT", "de-DE", "Deutschland")]
        [InlineData("nl-BE", "fr-FR", "nl-BE", "België")]
        [InlineData("en-US", "pl-PL", "pl-PL", "Polska")]
        public void StartShowsTheTabsAndTheLanguagesCardsAndTheFlagOpensSettings(string saved, string system, string language, string country)
        {
            // Traced: for ("en-US", "pl-PL") the saved en-US is unsupported, so the language
            // becomes pl-PL and the country reads Polska; for (null, "de-AT") the fallback turns
            // de-AT into de-DE.
            Start(system, savedLanguage: saved);

            var home = phone.Screen();
            Assert.Contains("tabs: 1 *Home* | 2 Contact | 3 Settings | 4 Info\n", home);
            // The chosen language must agree in four places: the App, AppResources' culture,
            // Settings and the analytics user property.
            var appLanguage = ((App)phone.App).Language;
            Assert.Equal(language, appLanguage.ToString());
            Assert.Equal(language, AppResources.Culture.Name);
            Assert.Equal(appLanguage, Settings.Language);
            Assert.Contains("analytics: user_property app_language=" + language, phone.Log);
            Assert.True(App.ArSupported);
            // Each module's card is on home exactly when the language supports that module; titles
            // are matched upper-cased, as the cards render them.
            foreach (var (title, module) in new[] { (AppResources.AppCollectionsTitle, Module.Collections), (AppResources.AppCalvalixTitle, Module.ProductConfigurator),
                (AppResources.AppDealerLocatorTitle, Module.DealerLocator), (AppResources.AppInspirationTitle, Module.Inspiration), (AppResources.AppManualsTitle, Module.Manuals) })
                Assert.Equal(appLanguage.IsModuleSupported(module), home.Contains("[tap] " + title.ToUpper()));

            // The home flag's tap id is flag_ plus the language's country code, and tapping it
            // switches to the Settings tab.
            phone.Tap("flag_" + appLanguage.CountryCode);

            var settings = phone.Screen();
            Assert.Contains("3 *Settings*", settings);
            // The country row shows the title, the country name and the forward-arrow icon in
            // braces; the doubled braces in the interpolated string produce the literal braces.
            Assert.Contains($"[tap] {AppResources.SettingsCountryTitle} | {country} {{{IxdeNor.Helpers.Images.IconArrowForward}}}\n", settings);
        }

        [Fact]
        public void ContactOpensMailPhoneAndWebsiteAndLogsEach()
        {
            Start();
            phone.Tab(AppResources.PageContactTitle);

            phone.Tap(AppResources.ContactEmailPrefix);
            phone.Tap(AppResources.ContactPhonePrefix);
            phone.Tap(AppResources.ContactWebsitePrefix);

            // URIs are opened in tap order; the website is compared after a round trip through
            // Uri, which normalizes it, for instance adding a trailing slash to a bare host.
            Assert.Equal(new[] { "mailto:" + AppResources.ContactEmail, "tel:" + AppResources.ContactPhone, new Uri("https://" + AppResources.ContactWebsite).ToString() },
                phone.OpenedUris);
            // Split('=')[1] keeps the text after the first '=', so this checks one contact
            // analytics line per tap, in tap order.
            Assert.Equal(new[] { "email", "phone", "website" },
                phone.Log.Where(l => l.StartsWith("analytics: contact ")).Select(l => l.Split('=')[1]));
        }

        /// <summary>A language whose resources leave a contact text blank: the phone's resources give " " for ContactPhone.</summary>
        sealed class BlankPhoneResources : ResourceManager
        {
            /// <summary>
            /// The real manager that every other name is passed to.
            /// </summary>
            readonly ResourceManager resources;

            public BlankPhoneResources(ResourceManager resources)
            {
                this.resources = resources;
            }

            /// <summary>
            /// Only the two-argument GetString is overridden; any name other than ContactPhone is
            /// answered by the wrapped manager with the same culture.
            /// </summary>
            public override string GetString(string name, CultureInfo culture) => name == "ContactPhone" ? " " : resources.GetString(name, culture);
        }

        [Fact]
        public void ContactLinkWithBlankTextIsHidden()
        {
            // resourceMan is the private static field behind AppResources.ResourceManager;
            // replacing it sends text lookups through the wrapper.
            var field = typeof(AppResources).GetField("resourceMan", BindingFlags.NonPublic | BindingFlags.Static);
            // The original manager is kept so the finally block can put it back, letting later
            // tests see the real texts even if this one fails.
            var resources = AppResources.ResourceManager;
            field.SetValue(null, new BlankPhoneResources(resources));
            try
            {
                Start();
                phone.Tab(AppResources.PageContactTitle);

                var contact = phone.Screen();
                // The prefix is trimmed so spacing around it cannot affect the match; its absence
                // shows the phone row is hidden while email and website still show.
                Assert.DoesNotContain(AppResources.ContactPhonePrefix.Trim(), contact);
                Assert.Contains(AppResources.ContactEmail, contact);
                Assert.Contains(AppResources.ContactWebsite, contact);
            }
            finally
            {
                field.SetValue(null, resources);
            }
        }

        [Fact]
        public void ChangingTheCountryRebuildsTheAppInItsLanguageAndClearsFavourites()
        {
            Start();
            // One favourite is stored first so the test can tell whether a country change clears
            // it.
            Settings.FavoriteRadiatorModels = new[] { new RadiatorModelBasics("m1", "Model one", null) }.ToList();
            // Kept to compare by reference: a rebuild replaces MainPage, while picking the current
            // language leaves the same object.
            var mainPage = phone.App.MainPage;
            phone.Tab(AppResources.PageSettingsTitle);

            // Picking the language in use only closes the popup.
            phone.Tap(AppResources.SettingsCountryTitle);
            phone.Tap("United Kingdom");
            Assert.Same(mainPage, phone.App.MainPage);
            Assert.Single(Settings.FavoriteRadiatorModels);
            Assert.Empty(PopupNavigation.Instance.PopupStack);

            phone.Tap(AppResources.SettingsCountryTitle);
            // WaitFor returns the screen once the picker title appears; the Danmark row shows its
            // flag id in braces.
            Assert.Contains("[tap] Danmark {flag_dk}\n", phone.WaitFor(AppResources.SettingsCountryPickerTitle));
            phone.Tap("Deutschland");

            Assert.Empty(PopupNavigation.Instance.PopupStack);
            // After picking Deutschland the popup is closed, MainPage is a new object, both
            // resource classes use de-DE, Settings holds the de language and the favourites list
            // is empty.
            Assert.NotSame(mainPage, phone.App.MainPage);
            Assert.Equal("de-DE", AppResources.Culture.Name);
            Assert.Equal("de-DE", CALVALIXResourcesCulture());
            Assert.Equal(new AppLanguage("de", "de"), Settings.Language);
            Assert.Empty(Settings.FavoriteRadiatorModels);
            var home = phone.Screen();
            Assert.Contains("*Home*", home);
            // The rebuilt home shows the German flag and the configurator card.
            Assert.Contains("[tap] flag_de\n", home);
            Assert.Contains("[tap] " + AppResources.AppCalvalixTitle.ToUpper(), home);
            phone.Tab(AppResources.PageSettingsTitle);
            Assert.Contains("| Deutschland {icon_arrow_forward.png}\n", phone.Screen());
        }

        /// <summary>
        /// Culture of the configurator's own resource class, which a country change must update
        /// along with AppResources.
        /// </summary>
        static string CALVALIXResourcesCulture() => IxdeNor.Resources.CALVALIX.CALVALIXResources.Culture.Name;

        [Fact]
        public void InfoShowsTheVersionAndTheWebsiteAndDealerLocatorLinksOpen()
        {
            // fr-BE is saved, so both links below carry the fr-be path segment.
            Start(savedLanguage: "fr-BE");
            phone.Tap(AppResources.AppDealerLocatorTitle.ToUpper());
            phone.Tab(AppResources.PageInfoTitle);

            Assert.Contains("v2.1.0-beta-42\n", phone.Screen());
            phone.Tap(AppResources.InfoGoToWebsite);

            // The base address comes from IXDENOR_WEBSITE_URL, which ServerFixture sets for the
            // class; the dealer locator link was opened first, then the Info page's website link.
            var website = Environment.GetEnvironmentVariable("IXDENOR_WEBSITE_URL");
            Assert.Equal(new[] { website + "/fr-be/dealer-locator", website + "/fr-be" }, phone.OpenedUris);
            Assert.Contains("analytics: select_content item_id=dealer_locator item_name=Dealer Locator content_type=module", phone.Log);
            Assert.Contains("analytics: open_external_content content_id=root content_type=zenmerex_website", phone.Log);
        }

        // Android hands off to the configurator app (its link when installed, else the store's);
        // elsewhere the configurator's start page opens inside the app.
        [Theory]
        [InlineData("Android", true, "vascopcf://")]
        [InlineData("Android", false, "https://pcflinks.example/")]
        [InlineData("iOS", false, null)]
        public void ConfiguratorCardOpensTheOtherAppOrTheStartPage(string platform, bool installed, string opened)
        {
            Start("nl-NL", platform, calvalixInstalled: installed);

            phone.Tap(AppResources.AppCalvalixTitle.ToUpper());

            if (opened != null)
            {
                // Assert.Single also proves that exactly one URI was opened; only its prefix is
                // compared, and home stays on top.
                Assert.StartsWith(opened, Assert.Single(phone.OpenedUris));
                Assert.Contains("analytics: select_content item_id=product_configurator_app item_name=Product Configurator App content_type=module", phone.Log);
                Assert.IsType<Pages.HomePage>(phone.TopPage());
            }
            else
            {
                Assert.Empty(phone.OpenedUris);
                Assert.IsType<Pages.CALVALIX.StartPage>(phone.TopPage());
                // Home plus the pushed start page.
                Assert.Equal(2, StackDepth);
            }
        }

        [Fact]
        public void CollectionsLinkOpensTheCollectionsOnceAndOtherLinksAreIgnored()
        {
            Start();

            // Another host, no path, or a path below the collections.
            foreach (var url in new[] { "https://other.example/radiatorcollections", "https://app.example", "https://app.example/radiatorcollections/x" })
            {
                phone.OpenUrl(url);
                Assert.IsType<Pages.HomePage>(phone.TopPage());
            }

            // Only this exact host and path opens the collections; opening the same link again
            // pushes no second page, so the stack stays at two.
            phone.OpenUrl("https://app.example/radiatorcollections");
            Assert.IsType<Pages.Collections.CollectionsPage>(phone.TopPage());
            phone.OpenUrl("https://app.example/radiatorcollections");
            Assert.Equal(2, StackDepth);
        }
    }
}
