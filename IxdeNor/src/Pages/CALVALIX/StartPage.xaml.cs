/*
 * Code-behind for a start screen that binds a StartViewModel, forwards button clicks to its
 * commands, and sizes the status bar, navigation bar and header rows from App.DeviceDimensions.
 * ShowDisplayAlert lets callers show an alert and await the user's choice.
 */
using System;
using System.Threading.Tasks;
using IxdeNor.Helpers;
using IxdeNor.Resources;
using IxdeNor.ViewModels.CALVALIX;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxdeNor.Pages.CALVALIX
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StartPage
    {
        public StartPage(bool showResumeButton = true)
        {
            InitializeComponent();

            // The flag only passes through to the view model.
            BindingContext = new StartViewModel(showResumeButton);

            SetViewPositions();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Sizes are applied again on every appearance, not only at construction.
            SetViewPositions();
        }

        private void BackButton_Clicked(object sender, EventArgs args)
        {
            App.Current.CALVALIXClose();
        }

        /// <summary>
        /// If BindingContext is not a StartViewModel, these click handlers do nothing.
        /// </summary>
        private void Resume_Clicked(object sender, EventArgs args)
        {
            (BindingContext as StartViewModel)?.ResumeButtonPressedCommand.Execute(null);
        }

        private void EnterCode_Clicked(object sender, EventArgs args)
        {
            (BindingContext as StartViewModel)?.EnterCodeButtonPressedCommand.Execute(null);
        }

        private void StartNew_Clicked(object sender, EventArgs args)
        {
            (BindingContext as StartViewModel)?.StartButtonPressedCommand.Execute(null);
        }

        public async Task<bool> ShowDisplayAlert(string _title, string _message, string _confirmText, string _cancelText)
        {
            return await DisplayAlert(_title, _message, _confirmText, _cancelText);
        }

        private void SetViewPositions()
        {
            StatusBarRowDefinition.Height = App.DeviceDimensions.StatusBarHeight;
            NavigationBarBoxView.HeightRequest = App.DeviceDimensions.NavigationBarHeight;
            // With ScreenWidth 400 and StatusBarHeight 24, the header is 400 × 0.64 − 24 = 232.
            HeaderImageRowDefinition.Height = App.DeviceDimensions.ScreenWidth * 0.64 - App.DeviceDimensions.StatusBarHeight;
        }
    }
}
