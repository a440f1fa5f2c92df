/*
 * Shows the settings page, where the user picks a country and language from a popup list. The
 * constructor fills in the current language's native country name. Both the constructor and
 * OnAppearing size the status-bar spacer. Tapping the country row opens a PickerDialog whose rows
 * handle their own clicks: choosing a different language applies it and clears the saved favorite
 * radiator models, then the popup closes.
 */
using System;
using Rg.Plugins.Popup.Extensions;

using Xamarin.Forms;

using IxdeNor.Controls;
using IxdeNor.Helpers;
using IxdeNor.Pages.Dialogs;
using IxdeNor.Resources;
using IxdeNor.Views;

namespace IxdeNor.Pages
{
    public partial class SettingsPage : CustomContentPage
    {
        public SettingsPage()
        {
            this.InitializeComponent();

            SetViewPositions();

            CountryLabel.Text = App.Current.Language.NativeCountryName;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Reports the screen name on every appearance, not just the first.
            Dependencies.Analytics.Instance.SetScreenName(nameof(SettingsPage));

            SetViewPositions();
        }

        // ----------------------------------------
        // INTERNALS
        // ----------------------------------------

        async void Country_Clicked(object sender, EventArgs args)
        {
            var dialog = new PickerDialog
            {
                Title = AppResources.SettingsCountryPickerTitle,
                Message = AppResources.SettingsCountryPickerDesc,
                ItemsSource = AppLanguage.SupportedLanguages,
                ItemTemplate = new DataTemplate(() =>
                {
                    AppLanguageItemView item = new AppLanguageItemView();

                    // Every generated row gets its own handler; a sender that is not a language
                    // row, or that carries no language, leaves the popup open.
                    item.Clicked += (s, e) =>
                    {
                        AppLanguage selectedLanguage = (s as AppLanguageItemView)?.Language;
                        if (selectedLanguage == null)
                            return;

                        // Reselecting the current language skips both steps, so saved favorites
                        // survive; only a real change resets them.
                        if (!selectedLanguage.Equals(App.Current.Language))
                        {
                            App.Current.SetLanguage(selectedLanguage);

                            Settings.FavoriteRadiatorModels = null;
                        }

                        // Pop Dialog
                        this.Navigation.PopPopupAsync();
                    };

                    return new ViewCell
                    {
                        View = item
                    };
                }),
                RowHeight = AppLanguageItemView.RowHeight
            };

            await this.Navigation.PushPopupAsync(dialog);
        }

        void SetViewPositions()
        {
            StatusBarBoxView.HeightRequest = App.DeviceDimensions.StatusBarHeight;
        }
    }
}
