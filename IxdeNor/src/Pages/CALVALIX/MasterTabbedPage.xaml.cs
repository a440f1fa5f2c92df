/*
 * Hosts the location, house and rooms panels on a page whose binding context is the view model
 * passed in, with no navigation bar and a status-bar spacer sized from App.DeviceDimensions at
 * construction and on each appearance. Callers use it to show alerts and to rebind the panels
 * after the master view model changes.
 */
using System;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using IxdeNor.Helpers.CALVALIX;
using IxdeNor.ViewModels.CALVALIX;

namespace IxdeNor.Pages.CALVALIX
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MasterTabbedPage : ContentPage
    {
        public MasterTabbedPage(BaseViewModel viewModel)
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);


            this.BindingContext = viewModel;

            SetViewPositions();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();


            // Runs again on each appearance, so the spacer follows the current status bar height.
            SetViewPositions();
        }

        public BaseViewModel GetViewModel()
        {
            return (BaseViewModel)BindingContext;
        }

        public async Task<bool> ShowDisplayAlert(string _title, string _message, string _confirmText, string _cancelText)
        {
            // Yields true when the confirm button is tapped and false for cancel.
            return await DisplayAlert(_title, _message, _confirmText, _cancelText);
        }

        public void ResetPages()
        {
            // The panels shown take the master's new view models; the rooms panel builds its
            // cells again for its new one.
            MasterViewModel masterViewModel = (MasterViewModel)GetViewModel();

            // ResetPages needs the page to be built with a MasterViewModel, or the cast above
            // throws.
            pgLocationContentPage.BindingContext = masterViewModel.Location;
            pgHouseContentPage.BindingContext = masterViewModel.House;
            pgRoomsContentPage.BindingContext = masterViewModel.Rooms;
            pgRoomsContentPage.UpdateRooms();
        }

        private void SetViewPositions()
        {
            StatusBarBoxView.HeightRequest = App.DeviceDimensions.StatusBarHeight;
        }

    }
}
