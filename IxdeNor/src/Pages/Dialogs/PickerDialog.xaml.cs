/*
 * Shows a popup with a title, a message and a list of items, with a spacer above it that pushes
 * the content toward the bottom of the screen. The properties pass through to the XAML controls.
 * Building the page, showing it, changing the header's height, or setting ItemsSource or RowHeight
 * all recompute that spacer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Enums;

namespace IxdeNor.Pages.Dialogs
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PickerDialog : PopupPage
    {
        public string Title
        {
            get => TitleLabel.Text;
            set => TitleLabel.Text = value;
        }

        public string Message
        {
            get => MessageLabel.Text;
            set => MessageLabel.Text = value;
        }

        public ICollection ItemsSource
        {
            get => (ICollection)PickerListView.ItemsSource;
            set
            {
                PickerListView.ItemsSource = value;
                // The list's height is its item count times its row height, so a new source
                // changes the space left above it.
                UpdateTopMargin();
            }
        }

        public int RowHeight
        {
            get => PickerListView.RowHeight;
            set
            {
                PickerListView.RowHeight = value;
                UpdateTopMargin();
            }
        }

        public DataTemplate ItemTemplate
        {
            get => PickerListView.ItemTemplate;
            set => PickerListView.ItemTemplate = value;
        }

		public PickerDialog ()
		{
			InitializeComponent();

            // The header's height is only known after layout, so the spacer is recomputed whenever
            // it changes.
            HeaderContentView.PropertyChanged += HeaderContentView_PropertyChanged;
            SetViewPositions();
        }

        private void HeaderContentView_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("Height"))
            {
                UpdateTopMargin();
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs the sizing again on each appearance, not only once at construction.
            SetViewPositions();
        }

        private void SetViewPositions()
        {
            // Reserves the navigation bar's height below the content.
            BottomMarginBoxView.HeightRequest = App.DeviceDimensions.NavigationBarHeight;
            UpdateTopMargin();
        }

        private void UpdateTopMargin()
        {
            // For example, a screen of 800, a header of 100, a transparent bar of 48 and 5 rows of
            // 40 give a spacer of 452. With 10 rows the result is 252, raised to 400, because the
            // spacer never drops below half the screen.
            var remainingSpace = App.DeviceDimensions.ScreenHeight 
                      - HeaderContentView.Height;

            remainingSpace -= App.DeviceDimensions.IsNavigationBarTransparent 
                                    ? App.DeviceDimensions.NavigationBarHeight : 0;

            // A null source counts as zero rows.
            remainingSpace -= (ItemsSource?.Count ?? 0) * RowHeight;

            Device.BeginInvokeOnMainThread(() =>
            {
                TopMarginBoxView.HeightRequest = System.Math.Max(remainingSpace, App.DeviceDimensions.ScreenHeight / 2);
            });
        }

        // this is going to get triggered when the user clicks on the BoxView at the top.
        private async void Handle_ClickOutside(object sender, EventArgs e)
        {
            // Closes the top popup.
            await Navigation.PopPopupAsync();
        }
    }
}
