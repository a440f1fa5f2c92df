/*
 * Shows a view model's items as a list of check-box rows under a spacer sized to the status bar.
 * When a binding context is set, the view model's OnReset callback is pointed at ResetList, so the
 * view model can rebind the list itself.
 */
using IxdeNor.ViewModels.CALVALIX;
using IxdeNor.Views.CALVALIX;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxdeNor.Pages.CALVALIX
{
    public partial class RegionSelectPage : ContentPage
    {
        public RegionSelectPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            // ResetList must follow this call because regionList is only created here. A page
            // built without a binding context leaves the list unbound until one is set.
            InitializeComponent();
            ResetList();
            SetViewPositions();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The spacer height is applied again every time the page is shown.
            SetViewPositions();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (BindingContext != null)
            {
                // The cast throws if the context is not a RegionSelectViewModel.
                var vm = (RegionSelectViewModel)this.BindingContext;
                vm.OnReset = ResetList;
            }
        }

        public void ResetList()
        {
            if (this.BindingContext != null)
            {
                var vm = (RegionSelectViewModel)this.BindingContext;
                if (this.regionList != null)
                {
                    this.regionList.ItemsSource = vm.Items;
                    this.regionList.ItemTemplate = new DataTemplate(typeof(CheckBoxViewCell));
                    this.regionList.RowHeight = 48;
                }
            }
        }

        private void SetViewPositions()
        {
            this.StatusBarBoxView.HeightRequest = App.DeviceDimensions.StatusBarHeight;
        }
    }
}
