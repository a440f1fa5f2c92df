/*
 * Builds a contact page listing a website, email and phone number from resource strings, hiding
 * any that are blank. Tapping one opens the browser, a mailto or a tel link and logs the contact
 * type to analytics. The header image height follows screen width, set at construction and on each
 * appearance.
 */
using System;
using Xamarin.Essentials;
using IxdeNor.Dependencies;
using IxdeNor.Controls;

using Xamarin.Forms;
using IxdeNor.Helpers;

namespace IxdeNor.Pages
{
    public partial class ContactPage : CustomContentPage
    {
        public ContactPage()
        {
            InitializeComponent();

            // Visibility is set only here, so a label whose resource is null, empty or whitespace
            // stays hidden for the page's lifetime.
            WebsiteLabel.IsVisible = !String.IsNullOrWhiteSpace(IxdeNor.Resources.AppResources.ContactWebsite);
            EmailLabel.IsVisible = !String.IsNullOrWhiteSpace(IxdeNor.Resources.AppResources.ContactEmail);
            PhoneLabel.IsVisible = !String.IsNullOrWhiteSpace(IxdeNor.Resources.AppResources.ContactPhone);

            SetViewPositions();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            Analytics.Instance.SetScreenName(nameof(ContactPage));

            SetViewPositions();
        }

        void OnWebsiteTapped(object sender, EventArgs e)
        {
            Browser.OpenAsync("https://" + IxdeNor.Resources.AppResources.ContactWebsite);

            Analytics.Instance.LogContact("website");
        }

        void OnEmailTapped(object sender, EventArgs e)
        {
            try
            {
                Launcher.OpenAsync("mailto:" + IxdeNor.Resources.AppResources.ContactEmail);

                Analytics.Instance.LogContact("email");
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception);
            }

        }

        void OnPhoneTapped(object sender, EventArgs e)
        {
            try
            {
                Launcher.OpenAsync("tel:" + IxdeNor.Resources.AppResources.ContactPhone);

                Analytics.Instance.LogContact("phone");
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception);
            }

        }

        void SetViewPositions()
        {
            // Set the height of the header image as a ratio of the screen width
            HeaderCachedImage.HeightRequest = App.DeviceDimensions.ScreenWidth * 0.5546666667;
        }
    }
}
