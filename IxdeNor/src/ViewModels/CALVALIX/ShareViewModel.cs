/*
 * Runs the share screen: the user enters a name and an email, which are checked, saved to Settings
 * and sent through the CALVALIX API's Share call. The constructor prefills both entry cells from
 * the values saved by the last successful validation. ShareWithMe shows an alert for the first
 * failing check and stops. Otherwise it shows a loading dialog during the request and then reports
 * success or failure. The other commands open the privacy policy or pop back to the navigation
 * root.
 */
using System;
using System.Windows.Input;
using IxdeNor.Helpers;
using IxdeNor.Helpers.CALVALIX;
using IxdeNor.Models.CALVALIX;
using IxdeNor.Pages.CALVALIX;
using Xamarin.Forms;
using Settings = IxdeNor.Helpers.CALVALIX.Settings;
using Images = IxdeNor.Helpers.CALVALIX.Images;

namespace IxdeNor.ViewModels.CALVALIX
{
    public class ShareViewModel : BaseViewModel
    {
        public event Action RemoveBackButtonTapGestureRecognizerMethod;
        private ICommand shareMeCommand;
        private ICommand tappedBack;
        private ICommand tappedPrivacyPolicy;
        private EntryCellViewModel nameViewModel, emailViewModel;
        public ShareViewModel()
        {
            shareMeCommand = new Command(ShareWithMe);
            tappedBack = new Command(TappedBackButton);
            tappedPrivacyPolicy = new Command(TappedPrivacy);

            var name = Settings.GetString(Constants.Key_ShareName);
            var email = Settings.GetString(Constants.Key_ShareEmail);

            // Empty saved values become null, so the entry cell starts with no value.
            string valueName = string.IsNullOrEmpty(name) ? null : name;
            string valueEmail = string.IsNullOrEmpty(email) ? null : email;

            nameViewModel = new EntryCellViewModel(Resources.CALVALIX.CALVALIXResources.Name, null, null, false, null, valueName);
            emailViewModel = new EntryCellViewModel(Resources.CALVALIX.CALVALIXResources.Email, null, null, false, null, valueEmail);
            // The email field shows the platform's email keyboard.
            emailViewModel.Keyboard = Keyboard.Email;
        }

        public ICommand TappedPrivacyPolicy
        {
            get
            {
                return tappedPrivacyPolicy;
            }
        }
        public ICommand ShareMeCommand
        {
            get
            {
                return shareMeCommand;
            }
        }

        public ICommand TappedBack
        {
            get
            {
                return tappedBack;
            }
        }

        public EntryCellViewModel NameViewModel
        {
            get
            {
                return nameViewModel;
            }
        }

        public EntryCellViewModel EmailViewModel
        {
            get
            {
                return emailViewModel;
            }
        }

        public string TitleText
        {
            get
            {
                return Resources.CALVALIX.CALVALIXResources.ShareTitle;
            }
        }

        public string DescriptionText
        {
            get
            {
                return Resources.CALVALIX.CALVALIXResources.ShareDescription;
            }
        }
        public string ShareMeButtonTitle
        {
            get
            {
                return Resources.CALVALIX.CALVALIXResources.ShareToMeButton;
            }
        }

        public void TappedPrivacy()
        {
            // The policy address is read from the localized resources rather than fixed in code.
            Device.OpenUri(new Uri(Resources.CALVALIX.CALVALIXResources.PrivacyPolicyUrl));
        }

        public string PrivacyLinkText
        {
            get
            {
                return Resources.CALVALIX.CALVALIXResources.Privacy;
            }
        }

        public string BackButton
        {
            get
            {
                return Images.LeftArrow;
            }
        }

        private async void ShareWithMe()
        {
            // Passing true saves the name and email to Settings when validation passes. This
            // happens before the server call, so the values stay saved even if sharing then fails.
            var validationResult = ValidateFields(true);

            if (validationResult != ShareValidationResult.Succeeded)
            {
                if (validationResult == ShareValidationResult.MissingName)
                {
                    await App.Current.MainPage.DisplayAlert(null, Resources.CALVALIX.CALVALIXResources.NoName, null, Resources.CALVALIX.CALVALIXResources.OK);
                }
                else if (validationResult == ShareValidationResult.MissingEmail)
                {
                    await App.Current.MainPage.DisplayAlert(null, Resources.CALVALIX.CALVALIXResources.NoEmail, null, Resources.CALVALIX.CALVALIXResources.OK);
                }
                else if (validationResult == ShareValidationResult.InvalidEmail)
                {
                    await App.Current.MainPage.DisplayAlert(null, Resources.CALVALIX.CALVALIXResources.InvalidEmail, null, Resources.CALVALIX.CALVALIXResources.OK);
                }
                return;
            }

            // The loading dialog covers only the request and is hidden before any result alert
            // appears.
            Acr.UserDialogs.UserDialogs.Instance.ShowLoading(Resources.CALVALIX.CALVALIXResources.ConnectingToServer);

            bool success = await App.Current.CALVALIXApiService.Share(nameViewModel.Value1, emailViewModel.Value1, null);
            Acr.UserDialogs.UserDialogs.Instance.HideLoading();

            if (success == false)
            {
                await App.Current.MainPage.DisplayAlert(Resources.CALVALIX.CALVALIXResources.ConnectingToServerFailedTitle, Resources.CALVALIX.CALVALIXResources.ConnectingToServerFailedMessage, null, Resources.CALVALIX.CALVALIXResources.OK);
            }
            else
            {
                await App.Current.MainPage.DisplayAlert(Resources.CALVALIX.CALVALIXResources.SharingSucceededTitle, Resources.CALVALIX.CALVALIXResources.SharingSucceededDescription, null, Resources.CALVALIX.CALVALIXResources.OK);
            }
        }

        private async void TappedBackButton()
        {
            // On Android the pop waits 300 ms; on other platforms it happens at once. The pop
            // itself is not awaited.
            if (Device.RuntimePlatform == Device.Android)
            {
                await System.Threading.Tasks.Task.Delay(300);
            }
            App.Current.CALVALIXNavigation.PopToRootAsync(true);
        }

        /// <summary>
        /// Unknown is the zero default, and ValidateFields never returns it.
        /// </summary>
        private enum ShareValidationResult
        {
            Unknown = 0,
            Succeeded,
            MissingName,
            MissingEmail,
            InvalidEmail,
        }

        /// <summary>
        /// Checks in a fixed order (name present, email present, email format) and returns the
        /// first failure. For example, an empty name with a malformed email gives MissingName.
        /// </summary>
        private ShareValidationResult ValidateFields(bool saveIfSucceeded)
        {
            if (string.IsNullOrEmpty(nameViewModel.Value1))
            {
                return ShareValidationResult.MissingName;
            }

            if (string.IsNullOrEmpty(emailViewModel.Value1))
            {
                return ShareValidationResult.MissingEmail;
            }

            if(Constants.IsValidEmail(emailViewModel.Value1) == false)
            {
                return ShareValidationResult.InvalidEmail;
            }

            // Saving happens only after every check passes, so invalid input never overwrites the
            // stored values.
            if (saveIfSucceeded)
            {
                Settings.Set(nameViewModel.Value1, Constants.Key_ShareName);
                Settings.Set(emailViewModel.Value1, Constants.Key_ShareEmail);
            }

            return ShareValidationResult.Succeeded;
        }
    }
}
