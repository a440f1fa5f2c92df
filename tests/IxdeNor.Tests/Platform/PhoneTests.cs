using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using IxdeNor.Platform;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xunit;

namespace IxdeNor.Tests.Platform
{
    /// <summary>The rules of the stand-in phone that the app's tests rest on, with throwaway pages.</summary>
    [Collection("Phone")]
    public class PhoneTests : IDisposable
    {
        readonly List<string> events = new List<string>();
        Phone phone;

        public void Dispose()
        {
            phone?.Dispose();
        }

        void Start(Func<Page> mainPage)
        {
            phone = Phone.Start(() => new Application { MainPage = mainPage() }, new PhoneOptions
            {
                DataFolder = Path.Combine(Path.GetTempPath(), "ixdenor-test-" + Guid.NewGuid().ToString("N")),
                Output = null,
                Timeout = TimeSpan.FromSeconds(3),
            });
        }

        ContentPage Page(string title, params View[] views)
        {
            var page = new ContentPage { Title = title, Content = new StackLayout { Children = { } } };
            foreach (var view in views)
                ((StackLayout)page.Content).Children.Add(view);
            page.Appearing += (s, e) => events.Add("appearing " + title);
            page.Disappearing += (s, e) => events.Add("disappearing " + title);
            return page;
        }

        [Fact]
        public void ScreenListsWhatIsVisibleInTreeOrderAndTheFingerDrivesTheHandlers()
        {
            var status = new Label { Text = "idle" };
            Start(() =>
            {
                var entry = new Entry { Placeholder = "Name" };
                var picker = new Picker { Title = "Colour", ItemsSource = new[] { "red", "green" } };
                var save = new Button { Text = "Save" };
                save.Clicked += async (s, e) =>
                {
                    // The handler's await comes back to the main thread.
                    var name = await Task.Run(async () =>
                    {
                        await Task.Delay(20);
                        return entry.Text;
                    });
                    status.Text = $"saved {name} {picker.SelectedItem} on main {!Device.IsInvokeRequired}";
                };
                var card = new StackLayout { Children = { new Label { Text = "Card" }, new Label { Text = "Sub", IsVisible = true } } };
                card.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(p => events.Add("card " + p)), CommandParameter = "x" });
                var list = new ListView
                {
                    ItemsSource = new[] { "one", "two" },
                    ItemTemplate = new DataTemplate(() =>
                    {
                        var label = new Label();
                        label.SetBinding(Label.TextProperty, ".");
                        return new ViewCell { View = label };
                    }),
                };
                list.ItemTapped += (s, e) => events.Add("row " + e.Item + " selected " + list.SelectedItem);
                var overlay = new BoxView();
                overlay.GestureRecognizers.Add(new TapGestureRecognizer());
                ((TapGestureRecognizer)overlay.GestureRecognizers[0]).Tapped += (s, e) => events.Add("country");
                var row = new Grid { Children = { new Label { Text = "Country" }, overlay } };
                var crash = new Button { Text = "Crash" };
                crash.Clicked += async (s, e) =>
                {
                    await Task.Yield();
                    throw new InvalidOperationException("boom");
                };
                return Page("Home", new Label { Text = "Hello" }, new Label { Text = "Hidden", IsVisible = false }, entry, picker, save,
                    new Button { Text = "Off", IsEnabled = false }, status, card, list, row, crash);
            });

            Assert.Equal("== Home ==\n  1. Hello\n  2. [entry] Name: \"\"\n  3. [picker] Colour: -\n       0 red | 1 green\n  4. [button] Save\n"
                + "  5. [button] Off (disabled)\n  6. idle\n  7. [tap] Card | Sub\n  8. [row] one\n  9. [row] two\n 10. Country\n 11. [tap] Country\n"
                + " 12. [button] Crash\n", phone.Screen());

            phone.Type("Name", "Bob");
            phone.Pick("Colour", "green");
            phone.Tap("Save");
            phone.WaitFor("saved Bob green on main True");
            phone.Tap("Sub");
            phone.Tap("two");
            phone.Tap("Country");
            Assert.Equal(new[] { "appearing Home", "card x", "row two selected two", "country" }, events);
            Assert.Contains("is disabled", Assert.Throws<InvalidOperationException>(() => phone.Tap("Off")).Message);
            Assert.Contains("crashed: boom", Assert.Throws<InvalidOperationException>(() => phone.Tap("Crash")).Message);
        }

        [Fact]
        public void PagesAppearAndDisappearAsTheyComeIntoViewThroughTabsPushesAndBack()
        {
            Start(() => new NavigationPage(new TabbedPage { Children = { Page("A", new Label { Text = "in A" }), Page("B") } }));
            Assert.StartsWith("== A ==\ntabs: 1 *A* | 2 B\n  1. in A\n", phone.Screen());

            phone.Tab("B");
            phone.Run(() => phone.App.MainPage.Navigation.PushAsync(Page("C", new Label { Text = "in C" })));
            phone.WaitFor("in C");
            phone.Back();
            phone.Tab(1);
            phone.Back();

            Assert.Equal(new[] { "appearing A", "disappearing A", "appearing B", "disappearing B", "appearing C", "disappearing C", "appearing B",
                "disappearing B", "appearing A" }, events);
            Assert.StartsWith("== A ==", phone.Screen());
        }

        [Fact]
        public void AlertsAndActionSheetsHoldTheScreenUntilAnswered()
        {
            var answers = new List<string>();
            Start(() => Page("Home", new Button { Text = "Go" }));
            phone.Run(async () =>
            {
                answers.Add((await phone.App.MainPage.DisplayAlert("Sure?", "Really", "Yes", "No")).ToString());
                answers.Add(await phone.App.MainPage.DisplayActionSheet("Pick", "Cancel", null, "Red", "Blue"));
            });

            Assert.EndsWith("-- alert: Sure? --\nReally\nanswer: No | Yes\n", phone.Screen());
            Assert.Contains("an alert is open", Assert.Throws<InvalidOperationException>(() => phone.Tap("Go")).Message);
            phone.Answer("no");
            Assert.EndsWith("-- action sheet: Pick --\nanswer: Red | Blue | Cancel\n", phone.Screen());
            phone.Answer("Blue");
            Assert.Equal(new[] { "False", "Blue" }, answers);
        }

        [Fact]
        public void PopupIsOnTopOfThePageAndBackOrATapOutsideClosesIt()
        {
            Start(() => Page("Home", new Label { Text = "below" }));
            var popup = new PopupPage { Content = new Label { Text = "over" } };
            popup.Disappearing += (s, e) => events.Add("popup closed");
            phone.Run(() => PopupNavigation.Instance.PushAsync(popup));

            Assert.Equal("== PopupPage (popup) ==\n  1. over\n  2. [tap] outside the popup\n", phone.Screen());
            phone.Back();
            Assert.Equal("== Home ==\n  1. below\n", phone.Screen());
            phone.Run(() => PopupNavigation.Instance.PushAsync(popup));
            phone.Tap("outside the popup");
            Assert.Equal(new[] { "appearing Home", "popup closed", "popup closed" }, events);
        }
    }
}
