/*
 * Shows an info screen with the app version, logs the screen and resizes its header image each
 * time it appears, and opens a website from a button.
 */
using IxdeNor.Dependencies;
using IxdeNor.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace IxdeNor.Pages
{
    public partial class InfoPage
    {
        public InfoPage()
        {
            InitializeComponent();
            // Prefixes the platform-supplied version with "v", so a version of 1.2 shows as v1.2.
            VersionLabel.Text = "v" + DependencyService.Get<IAppVersion>().Version;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            Analytics.Instance.SetScreenName(nameof(InfoPage));
            SetViewPositions();
        }

        private async void OnWebsite_Clicked(object sender, System.EventArgs e)
        {
            (sender as Button).IsEnabled = false;
            // The button is enabled again only once the browser has been opened.
            await Browser.OpenAsync(new System.Uri(WebsiteUrls.GetInfoWebsiteUrl()), BrowserLaunchMode.SystemPreferred);
            Analytics.Instance.LogExternalContentOpened("zenmerex_website", "root");
            (sender as Button).IsEnabled = true;
        }

        void SetViewPositions()
        {
            // Keeps the header height proportional to screen width; for example, a width of 375
            // gives a height of about 208.
            HeaderCachedImage.HeightRequest = App.DeviceDimensions.ScreenWidth * 0.5546666667;
        }
    }
}
