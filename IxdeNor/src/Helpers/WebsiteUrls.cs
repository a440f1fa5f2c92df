using System;

namespace IxdeNor.Helpers
{
    /// <summary>
    /// Links into the website, in the current language's section of it.
    /// </summary>
    public static class WebsiteUrls
    {
        /// <summary>
        /// The website's base address, also used by the website API (Services.ApiService). The
        /// setting IXDENOR_WEBSITE_URL overrides it; a trailing slash is dropped.
        /// </summary>
        public static string BaseUrl
        {
            get
            {
                var url = Environment.GetEnvironmentVariable("IXDENOR_WEBSITE_URL");
                return string.IsNullOrEmpty(url) ? "https://zenmerex.eu" : url.TrimEnd('/');
            }
        }

        public static string GetDealerLocatorUrl()
        {
            return GetLanguageUrl() + "/dealer-locator";
        }

        public static string GetInfoWebsiteUrl()
        {
            return GetLanguageUrl();
        }

        /// <summary>
        /// The four inspiration pages of the website (InspirationPage): brochures, videos, photos
        /// and colours.
        /// </summary>
        public static string GetInspirationPdfUrl()
        {
            return GetLanguageUrl() + "/inspiration/brochures";
        }

        public static string GetInspirationVideosUrl()
        {
            return GetLanguageUrl() + "/inspiration/videos";
        }

        public static string GetInspirationPhotosUrl()
        {
            return GetLanguageUrl() + "/inspiration/photos";
        }

        public static string GetInspirationColorsUrl()
        {
            return GetLanguageUrl() + "/inspiration/colours";
        }

        /// <summary>
        /// Settings.Language is the app's language: App.SetLanguage saves every change there
        /// before any page is shown.
        /// </summary>
        static string GetLanguageUrl()
        {
            return BaseUrl + "/" + Settings.Language.SiteLanguagePath;
        }
    }
}
