/*
 * Page that sizes its status-bar spacer to the device status bar height after the XAML loads and
 * again whenever it appears.
 */
namespace IxdeNor.Pages.CALVALIX
{
    using IxdeNor.Helpers.CALVALIX;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DealerPage : ContentPage
    {
        public DealerPage()
        {
            InitializeComponent();
            // Runs after InitializeComponent, which creates StatusBarBoxView.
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
