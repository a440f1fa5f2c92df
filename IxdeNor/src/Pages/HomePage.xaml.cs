/*
 * Builds the home screen of module tiles, showing only the modules the current language supports,
 * and routes each tap to a pushed page, a native app, or the browser, logging most choices to
 * analytics. Card widths and header and status-bar row heights come from App.DeviceDimensions and
 * are set again on every appearance.
 */
using System;
using System.Linq;
using Acr.UserDialogs;
using IxdeNor.Controls;
using IxdeNor.Dependencies;
using IxdeNor.Helpers;
using IxdeNor.Pages.Collections;
using IxdeNor.Pages.Manuals;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace IxdeNor.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage : CustomContentPage
    {
        public HomePage()
        {
            InitializeComponent();

            // The image name is built from the lowercased country code, so a code of "DE" gives
            // "flag_de".
            CountryImage.Source = "flag_" + App.Current.Language.CountryCode.ToLower();
            ManualsAppLabel.Text = IxdeNor.Resources.AppResources.AppManualsTitle.ToUpper();

            // Hidden tiles stay in FlexLayout.Children, so SetViewPositions still gives them a
            // width.
            CollectionsApp.IsVisible = App.Current.Language.IsModuleSupported(Helpers.Module.Collections);
            CalvalixApp.IsVisible = App.Current.Language.IsModuleSupported(Helpers.Module.ProductConfigurator);
            DealerLocatorApp.IsVisible = App.Current.Language.IsModuleSupported(Helpers.Module.DealerLocator);
            InspirationApp.IsVisible = App.Current.Language.IsModuleSupported(Helpers.Module.Inspiration);
            ManualsApp.IsVisible = App.Current.Language.IsModuleSupported(Helpers.Module.Manuals);

            SetViewPositions();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            Analytics.Instance.SetScreenName(nameof(HomePage));
            // Sizes are reapplied here so the layout follows the current App.DeviceDimensions
            // values each time the page shows.
            SetViewPositions();
        }

        private void Country_Clicked(System.Object sender, System.EventArgs e)
        {
            // The tap only works when this page sits exactly two parents below a MainPage;
            // otherwise nothing happens.
            if (Parent?.Parent is MainPage mainPage)
            {
                // The first SettingsPage tab is selected; if there is none, the current tab stays.
                var settingsPage = mainPage.Children?.FirstOrDefault(p => p is SettingsPage);
                if (settingsPage != null)
                {
                    mainPage.CurrentPage = settingsPage;
                }
            }
        }

        private async void Collections_Clicked(System.Object sender, System.EventArgs e)
        {
            Analytics.Instance.LogModuleSelected("radiator_collections", "Radiator Collections");
            // The page is pushed on the app's main page navigation, while Inspiration uses this
            // page's own Navigation.
            await App.Current.MainPage.Navigation.PushAsync(new CollectionsPage());
        }

        private async void Manuals_Clicked(System.Object sender, System.EventArgs e)
        {
            Analytics.Instance.LogModuleSelected("manuals", "Manuals");
            await App.Current.MainPage.Navigation.PushAsync(new FindManualsPage());
        }

        private async void ProductConfigurator_Clicked(System.Object sender, System.EventArgs e)
        {
            // On Android a logged call opens the native app; other platforms show a start page and
            // log nothing.
            if (Device.RuntimePlatform.Equals(Device.Android))
            {
                Analytics.Instance.LogModuleSelected("product_configurator_app", "Product Configurator App");
                DependencyService.Get<ICalvalixApp>().Open();
            }
            else
            {
                App.Current.CALVALIXPresentStartPage();
            }
        }

        private void DealerLocator_Clicked(System.Object sender, System.EventArgs e)
        {
            Analytics.Instance.LogModuleSelected("dealer_locator", "Dealer Locator");
            // The call is not awaited, so the handler returns before the browser opens.
            Browser.OpenAsync(new Uri(WebsiteUrls.GetDealerLocatorUrl()));
        }

        private void Inspiration_Clicked(System.Object sender, System.EventArgs e)
        {
            Analytics.Instance.LogModuleSelected("inspiration", "Inspiration");
            Navigation.PushAsync(new InspirationPage());
        }

        private void SetViewPositions()
        {
            // With a 24-unit status bar, the offset is 56 + 10 + 24 = 90.
            StatusBarScrollOffset = 56 + 10 + App.DeviceDimensions.StatusBarHeight ;

            // Two cards fit per row after 24 units of spacing, capped at 175: a 375-wide screen
            // gives 175.5, capped to 175; a 320-wide screen gives 148.
            double cardWidth = Math.Min((App.DeviceDimensions.ScreenWidth - 24) / 2, 175);
            FlexLayout.Children.ForEach(c => c.WidthRequest = cardWidth);
            // The manuals tile spans the width of two cards.
            ManualsApp.WidthRequest = cardWidth * 2;

            // For a 375-wide screen with a 24-unit status bar: 375 × 0.714666 ≈ 268, minus 109 and
            // 24, gives about 135.
            HeaderImageRowDefinition.Height = ((App.DeviceDimensions.ScreenWidth * 0.714666) - 109) - App.DeviceDimensions.StatusBarHeight;
            StatusBarRowDefinition.Height = App.DeviceDimensions.StatusBarHeight;
            // Only Android reserves a bottom margin equal to the navigation bar height.
            ContentScrollView.Margin = new Thickness(0, 0, 0, Device.RuntimePlatform == Device.Android ? App.DeviceDimensions.NavigationBarHeight : 0);
        }
    }
}
