/*
 * Builds a page without a navigation bar whose top spacer matches the device status bar height,
 * both when constructed and each time it appears, and whose list never keeps a selection.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxdeNor.Pages.CALVALIX
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AccessoriesPage : ContentPage
    {
        public AccessoriesPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);

            InitializeComponent();

            // Clearing the selection raises ItemSelected again with null, which only sets null
            // again.
            ListView.ItemSelected += (sender, e) => ((ListView)sender).SelectedItem = null;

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
