/*
 * Runs the radiator collections module end to end on the test phone against an in-process server
 * started anew for each test. It covers browsing and filtering, model pages and specs, favourites,
 * the AR hand-off, server outages, the deep link and a language change. InitializeAsync starts the
 * server and points IXDENOR_WEBSITE_URL at it, and each test then calls Start, which launches the
 * app with a fresh data folder. DisposeAsync closes the phone, disposes the server and restores
 * the variable. Steps are driven by text on the screen, and the phone's log and opened URIs are
 * checked for analytics events and links.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using IxdeNor.Models;
using IxdeNor.Pages.Collections;
using IxdeNor.Pages.Dialogs;
using IxdeNor.Platform;
using Microsoft.AspNetCore.Builder;
using Xunit;

namespace IxdeNor.Tests.Collections
{
    /// <summary>
    /// The radiator collections module driven through the stand-in phone's screen against the
    /// stand-in server started in-process (one per test, so a test may stop it).
    /// </summary>
    [Collection("Phone")]
    public sealed class CollectionsTests : IAsyncLifetime
    {
        /// <summary>
        /// Holds the variable's value from before the test; InitializeAsync overwrites it for the
        /// whole process, so DisposeAsync puts this value back.
        /// </summary>
        readonly string websiteUrl = Environment.GetEnvironmentVariable("IXDENOR_WEBSITE_URL");
        WebApplication server;
        Phone phone;

        public async Task InitializeAsync()
        {
            string baseUrl;
            (server, baseUrl) = await StandInServer.StandInServer.StartAsync();
            Environment.SetEnvironmentVariable("IXDENOR_WEBSITE_URL", baseUrl);
        }

        public async Task DisposeAsync()
        {
            // The phone stays null if Start was never reached.
            phone?.Dispose();
            await server.DisposeAsync();
            Environment.SetEnvironmentVariable("IXDENOR_WEBSITE_URL", websiteUrl);
        }

        void Start(bool arSupported = true)
        {
            // A fresh data folder on each start keeps settings such as favourites from carrying
            // over between tests.
            phone = Phone.Start(() => new App(), new PhoneOptions
            {
                DataFolder = Path.Combine(Path.GetTempPath(), "ixdenor-test-" + Guid.NewGuid().ToString("N")),
                ArSupported = arSupported,
                Output = null,
            });
        }

        /// <summary>Home's card, then the collections once loaded.</summary>
        void OpenCollections()
        {
            phone.Tap("Radiator collections");
            phone.WaitFor("Cadenz");
        }

        /// <summary>
        /// Opens a collection and then one of its models, waiting for each page's own text before
        /// the next tap.
        /// </summary>
        void OpenModel(string collection, string model)
        {
            phone.Tap(collection);
            phone.WaitFor("Select a model");
            phone.Tap(model);
            phone.WaitFor("Find a dealer");
        }

        /// <summary>Waits until the text has gone from the screen (a list reloading).</summary>
        void WaitGone(string text)
        {
            phone.WaitUntil(() => !phone.Screen().Contains(text), $"\"{text}\" to go");
        }

        /// <summary>
        /// Returns the latest log line with the prefix; Enumerable.Last throws if there is none.
        /// </summary>
        string LastLog(string prefix) => phone.Log.Last(l => l.StartsWith(prefix));

        [Fact]
        public void BrowseAndFilterByCategoryThenBackToAll()
        {
            Start();
            OpenCollections();
            var screen = phone.Screen();
            Assert.Contains("== CollectionsPage ==", screen);
            foreach (var name in new[] { "Aurel", "Brisa", "Cadenz", "Dune" })
                Assert.Contains(name, screen);
            // A fresh data folder has no favourites, so the favourites section is absent.
            Assert.DoesNotContain("Your favourites", screen);

            phone.Tap("Filter");
            screen = phone.WaitFor("Filter collections");
            Assert.Contains("(popup)", screen);
            Assert.Equal(new[] { "All radiators" }, CurrentFilters());
            phone.Tap("Bathroom radiators");
            // Waiting for Cadenz to disappear first makes sure the later WaitFor sees the reloaded
            // list and not the old one.
            WaitGone("Cadenz");
            screen = phone.WaitFor("Brisa");
            Assert.DoesNotContain("Aurel", screen);
            // The filter popup closes after a choice.
            Assert.DoesNotContain("(popup)", screen);

            // The chosen filter is the one marked in the dialog, and only it.
            phone.Tap("Filter");
            phone.WaitFor("Filter collections");
            Assert.Equal(new[] { "Bathroom radiators" }, CurrentFilters());
            phone.Tap("All radiators");
            phone.WaitFor("Cadenz");
            Assert.Contains("Aurel", phone.Screen());

            phone.Tap("Dune");
            phone.WaitFor("Select a model");
            // Tapping a collection logs a select_content event with its id and name.
            Assert.Contains("analytics: select_content item_id=40 item_name=Dune content_type=radiator_collection", phone.Log);
        }

        string[] CurrentFilters()
        {
            // Reads the filter dialog's items from the top page on the phone's thread and returns
            // the names of those marked Current.
            return phone.Run(() => ((PickerDialog)phone.TopPage()).ItemsSource.Cast<RadiatorCollectionFilter>().Where(f => f.Current).Select(f => f.Name).ToArray());
        }

        [Fact]
        public void OpenACollectionAndAModelSeeItsSpecsAndItsDealerLocator()
        {
            Start();
            OpenCollections();
            phone.Tap("Aurel");
            var screen = phone.WaitFor("Aurel Vertical");
            Assert.Contains("== CollectionPage ==", screen);
            Assert.Contains("Flat steel tubes in three colours", screen);
            Assert.Contains("Aurel Electric", screen);
            Assert.Contains("analytics: view_item item_id=10 item_name=Aurel item_category=Radiator Collection", phone.Log);

            phone.Tap("Aurel Horizontal");
            screen = phone.WaitFor("Find a dealer");
            Assert.Contains("Horizontal, water", screen);
            Assert.Contains("analytics: view_item item_id=101 item_name=Aurel Horizontal item_category=Radiator Model", phone.Log);

            phone.Tap("Specifications");
            screen = phone.WaitFor("== ModelSpecsPage ==");
            foreach (var text in new[] { "Width", "Height", "Depth", "800 mm", "300 mm", "1800 mm", "80 mm" })
                Assert.Contains(text, screen);
            Assert.Contains("analytics: view_item item_id=101 item_name=Aurel Horizontal item_category=Radiator Model Specs", phone.Log);

            phone.Back();
            phone.Tap("Find a dealer");
            // Find a dealer opens the dealer locator with the model's id in the query.
            Assert.EndsWith("/dealer-locator?model=101", phone.OpenedUris.Last());

            // A model whose sizes have no depth shows no depth column.
            phone.Tap("Back");
            phone.Tap("Aurel Electric");
            phone.WaitFor("Find a dealer");
            phone.Tap("Specifications");
            screen = phone.WaitFor("== ModelSpecsPage ==");
            Assert.Contains("Width", screen);
            Assert.DoesNotContain("Depth", screen);
        }

        [Fact]
        public void AddAndRemoveAFavouriteSeenOnTheCollectionsPage()
        {
            Start();
            OpenCollections();
            OpenModel("Brisa", "Brisa Towel");
            // Tapping the outline heart (U+2661) marks the model as a favourite, and the filled
            // heart (U+2665) is shown.
            phone.Tap("\u2661");
            Assert.Contains("\u2665", phone.Screen());
            Assert.Contains("analytics: add_to_favorites item_id=201 item_name=Brisa Towel item_category=Radiator Model", phone.Log);

            // Two Backs return from the model and collection pages to the collections page, which
            // now lists the favourite.
            phone.Back();
            phone.Back();
            var screen = phone.WaitFor("Your favourites");
            Assert.Contains("Brisa Towel", screen);

            phone.Tap("Brisa Towel");
            phone.WaitFor("Find a dealer");
            phone.Tap("\u2665");
            Assert.Contains("analytics: remove_from_favorites item_id=201 item_name=Brisa Towel item_category=Radiator Model", phone.Log);
            phone.Tap("Back");
            WaitGone("Your favourites");
            // Removing the favourite on the model page also empties the stored list.
            Assert.Empty(Helpers.Settings.FavoriteRadiatorModels);
        }

        [Fact]
        public void ViewInArOpensTheArAppOrItsStore()
        {
            Start();
            // With the AR app reported as installed, choosing a size opens the app's link
            // directly.
            phone.Options.ArAppInstalled = true;
            OpenCollections();
            OpenModel("Aurel", "Aurel Horizontal");

            phone.Tap("View in your room");
            var screen = phone.WaitFor("Choose a size");
            // A size with no AR item is listed but disabled.
            Assert.Contains("1800 x 600 x 80 mm | (not available in AR) (disabled)", screen);
            phone.Tap("800 x 300 x 80 mm");
            // The opened link ends with the chosen size's AR id, 1011, which is the same id logged
            // as item_id.
            Assert.Equal("vascoar://ar.app.example/1011", phone.OpenedUris.Last());
            Assert.Equal("analytics: open_ar_app item_id=1011 ar_app_is_installed=yes", LastLog("analytics: open_ar_app"));
            Assert.Contains("== ModelPage ==", phone.Screen());

            phone.Options.ArAppInstalled = false;
            phone.Tap("View in your room");
            phone.Tap("1200 x 500 x 80 mm");
            // Without the app, the same choice shows a prompt to get it and logs
            // ar_app_is_installed=no.
            screen = phone.WaitFor("Get the AR app");
            Assert.Equal("analytics: open_ar_app item_id=1012 ar_app_is_installed=no", LastLog("analytics: open_ar_app"));
            int opened = phone.OpenedUris.Count;
            phone.Tap("Back");
            // Leaving the prompt with Back opens nothing.
            Assert.Equal(opened, phone.OpenedUris.Count);
            Assert.Contains("== ModelPage ==", phone.Screen());

            phone.Tap("View in your room");
            phone.Tap("1200 x 500 x 80 mm");
            phone.Tap("Download");
            // Download opens a link whose link parameter carries the escaped AR address for the
            // chosen size.
            Assert.StartsWith("https://links.app.example/ar/?link=", phone.OpenedUris.Last());
            Assert.Contains(Uri.EscapeDataString("https://ar.app.example/1012"), phone.OpenedUris.Last());
        }

        [Fact]
        public void ViewInArSaysSoWhenThePhoneHasNoAr()
        {
            Start(arSupported: false);
            OpenCollections();
            OpenModel("Dune", "Dune Electric");
            phone.Tap("View in your room");
            // On a phone without AR an alert is shown instead of the size picker, and no
            // open_ar_app event is logged.
            Assert.Contains("Augmented reality is not supported on this device.", phone.Screen());
            phone.Answer("OK");
            Assert.DoesNotContain(phone.Log, l => l.StartsWith("analytics: open_ar_app"));
            Assert.DoesNotContain("(popup)", phone.Screen());
        }

        [Fact]
        public async Task EachPageSaysSoWhenTheServerIsDown()
        {
            Start();
            OpenCollections();
            OpenModel("Cadenz", "Cadenz Plan 22");
            // A favourite is added first, so the model can still be reached from the collections
            // page after the server stops.
            phone.Tap("\u2661");
            phone.Back();
            phone.Back();
            phone.WaitFor("Your favourites");

            // With the server stopped every later load fails; each page shows its own error
            // message and none of its usual content.
            await server.StopAsync();
            phone.Tap("Cadenz Plan 22");
            phone.WaitFor("This model could not be loaded.");
            Assert.DoesNotContain("Find a dealer", phone.Screen());
            phone.Back();
            phone.Tap("Cadenz");
            phone.WaitFor("The models could not be loaded.");
            Assert.DoesNotContain("Select a model", phone.Screen());
            phone.Back();
            phone.Back();
            phone.Tap("Radiator collections");
            phone.WaitFor("The collections could not be loaded.");
            Assert.DoesNotContain("Aurel", phone.Screen());
        }

        [Fact]
        public void TheDeepLinkOpensTheCollectionsOnce()
        {
            Start();
            phone.OpenUrl("https://app.example/radiatorcollections");
            phone.WaitFor("Cadenz");
            phone.OpenUrl("https://app.example/radiatorcollections");
            phone.WaitFor("Cadenz");
            // Opening the link a second time pushes no further page, so the stack holds two pages.
            Assert.Equal(2, phone.Run(() => phone.App.MainPage.Navigation.NavigationStack.Count));
            phone.Tap("Home");
            phone.WaitFor("Welcome to Zenmerex");
        }

        [Fact]
        public void ALanguageChangeClearsTheFavourites()
        {
            Start();
            OpenCollections();
            OpenModel("Dune", "Dune Electric");
            phone.Tap("\u2661");
            phone.Back();
            phone.Back();
            phone.WaitFor("Your favourites");
            phone.Back();
            // Picking a country in Settings changes the language, and that change empties the
            // favourites.
            phone.Tab("Settings");
            phone.Tap("Country");
            phone.Tap("Nederland");
            Assert.Empty(Helpers.Settings.FavoriteRadiatorModels);

            OpenCollections();
            // Reopened, the collections page shows no favourites section.
            Assert.DoesNotContain("Your favourites", phone.Screen());
        }
    }
}
