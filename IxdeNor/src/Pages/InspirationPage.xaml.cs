/*
 * Offers four inspiration entries. Each click handler passes a URL from WebsiteUrls and a fixed
 * content id to OpenWebsite, which opens the system browser and logs the opening. The page sizes
 * only the status bar spacer, in the constructor and again on each appearing.
 */
using System;
using IxdeNor.Controls;
using IxdeNor.Dependencies;
using IxdeNor.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms.Xaml;

namespace IxdeNor.Pages
{
    /// <summary>
    /// The inspiration entries: each opens its page of the website in the browser.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InspirationPage : CustomContentPage
    {
        public InspirationPage()
        {
            InitializeComponent();

            SetViewPositions();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            Analytics.Instance.SetScreenName(nameof(InspirationPage));
            SetViewPositions();
        }

        private async void BackButton_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }

        private void Pdf_Clicked(object sender, EventArgs e)
        {
            // Each entry has its own content id, so the logged openings tell the four entries
            // apart.
            OpenWebsite(WebsiteUrls.GetInspirationPdfUrl(), "inspiration_pdf");
        }

        private void Videos_Clicked(object sender, EventArgs e)
        {
            OpenWebsite(WebsiteUrls.GetInspirationVideosUrl(), "inspiration_videos");
        }

        private void Photos_Clicked(object sender, EventArgs e)
        {
            OpenWebsite(WebsiteUrls.GetInspirationPhotosUrl(), "inspiration_photos");
        }

        private void Colors_Clicked(object sender, EventArgs e)
        {
            OpenWebsite(WebsiteUrls.GetInspirationColorsUrl(), "inspiration_colors");
        }

        /// <summary>
        /// As InfoPage: the browser is not awaited, and the opening is logged as website content
        /// with the entry as its id.
        /// </summary>
        void OpenWebsite(string url, string contentId)
        {
            Browser.OpenAsync(new Uri(url), BrowserLaunchMode.SystemPreferred);
            // Logged right after the browser is asked to open, without waiting for the result.
            Analytics.Instance.LogExternalContentOpened("zenmerex_website", contentId);
        }

        void SetViewPositions()
        {
            // Unlike the collection pages, this page sets no navigation bar spacer.
            StatusBarBoxView.HeightRequest = App.DeviceDimensions.StatusBarHeight;
        }
    }
}
