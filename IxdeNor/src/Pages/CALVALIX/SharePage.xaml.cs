/*
 * Hides the navigation bar and sizes a top box view to the status bar height from
 * App.DeviceDimensions, at construction and again whenever the page appears.
 */
using Acr.UserDialogs;
using IxdeNor.Helpers.CALVALIX;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxdeNor.Pages.CALVALIX
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SharePage : ContentPage
    {
        public SharePage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
            // Must follow InitializeComponent, which creates StatusBarBoxView from the XAML.
            SetViewPositions();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            SetViewPositions();
        }

        private void SetViewPositions()
        {
            StatusBarBoxView.HeightRequest = App.DeviceDimensions.StatusBarHeight;
        }
    }
}
