/*
 * Backs the start screen with three actions: start a new project, resume, or enter a code.
 * Starting asks for confirmation when the resume option is shown, and entering a code asks when
 * the API service reports a login. If the user cancels, either action stops; otherwise each pushes
 * its popup with a fresh view model through Rg.Plugins.Popup navigation. Resume goes straight to
 * the app's tabs. The constructor argument fixes whether resume is offered.
 */
using System;
using System.Windows.Input;
using IxdeNor.Helpers.CALVALIX;
using IxdeNor.Views.CALVALIX;
using Xamarin.Forms;

namespace IxdeNor.ViewModels.CALVALIX
{
    public class StartViewModel : BaseViewModel
    {
        private ICommand startButtonPressedCommand;
        private ICommand resumeButtonPressedCommand;
        private ICommand enterCodeButtonPressedCommand;
        private bool enterCodeViewIsVisible;
        private bool showResumeButton;

        public StartViewModel(bool _showResumeButton)
        {
            // Set once here: ShowResumeButton has no setter and raises no change, so the value
            // holds for this view model's life.
            showResumeButton = _showResumeButton;
            startButtonPressedCommand = new Command(OnPressedStartButton);
            resumeButtonPressedCommand = new Command(OnPressedResumeButton);
            enterCodeButtonPressedCommand = new Command(OnPressedEnterCodeButton);
        }

        public ICommand StartButtonPressedCommand
        {
            get
            {
                return startButtonPressedCommand;
            }
        }

        public ICommand ResumeButtonPressedCommand
        {
            get
            {
                return resumeButtonPressedCommand;
            }
        }

        public ICommand EnterCodeButtonPressedCommand
        {
            get
            {
                return enterCodeButtonPressedCommand;
            }
        }


        public async void OnPressedStartButton(object sender)
        {
            // The flag that shows the resume button also decides whether the user must confirm
            // first; without it the popup opens directly.
            if (ShowResumeButton == true)
            {
                bool shouldContinue = await App.Current.MainPage.DisplayAlert(Resources.CALVALIX.CALVALIXResources.StartNewProjectConfirmationTitle, Resources.CALVALIX.CALVALIXResources.StartNewProjectConfirmationDescription, Resources.CALVALIX.CALVALIXResources.Continue, Resources.CALVALIX.CALVALIXResources.Cancel);

                if (shouldContinue == false)
                {
                    return;
                }
            }

            NewProjectPopup newCalculationPopup = new NewProjectPopup();
            // The popup page gets no navigation bar and uses system padding around its content.
            NavigationPage.SetHasNavigationBar(newCalculationPopup, false);
            NewProjectViewModel newCalculationViewModel = new NewProjectViewModel();
            newCalculationPopup.BindingContext = newCalculationViewModel;
            newCalculationPopup.HasSystemPadding = true;
           await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(newCalculationPopup);
        }

        private async void OnPressedEnterCodeButton()
        {
            // The confirmation appears only for a logged-in user; otherwise the code popup opens
            // directly.
            if (App.Current.CALVALIXApiService.IsLoggedIn() == true)
            {
                bool shouldContinue = await App.Current.MainPage.DisplayAlert(Resources.CALVALIX.CALVALIXResources.EnterCodeConfirmationTitle, Resources.CALVALIX.CALVALIXResources.EnterCodeConfirmationDescription, Resources.CALVALIX.CALVALIXResources.Continue, Resources.CALVALIX.CALVALIXResources.Cancel);

                if (shouldContinue == false)
                {
                    return;
                }
            }

            CodePopup enterCodePopup = new CodePopup();
            NavigationPage.SetHasNavigationBar(enterCodePopup, false);
            EnterCodeViewModel enterCodeViewModel = new EnterCodeViewModel();
            enterCodePopup.BindingContext = enterCodeViewModel;
            enterCodePopup.HasSystemPadding = true;
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(enterCodePopup);
        }

        private void OnPressedResumeButton()
        {
            // Resuming opens no popup and goes straight to the app's tabs.
            App.Current.CALVALIXStartTabs();
        }

        public string BackgroundImage
        {
            get
            {
                return Images.StartPageBackgroundImage;
            }
        }

        public string LogoImage
        {
            get
            {
                return Images.NavigationBarLogo;
            }
        }

        public string IntroductionText
        {
            get
            {
                // On iOS, screens 320 wide or narrower get the text as two resource strings joined
                // by a newline. For example, width 320 gives the wrapped form and 375 the single
                // string. Other platforms always get the single string.
                if (Device.RuntimePlatform == Device.iOS)
                {
                    if (App.DeviceDimensions.ScreenWidth <= 320)
                    {
                        return Resources.CALVALIX.CALVALIXResources.StartScreenTextWrapped1 + "\n" + Resources.CALVALIX.CALVALIXResources.StartScreenTextWrapped2;
                    }
                    return Resources.CALVALIX.CALVALIXResources.StartScreenText;
                }
                return Resources.CALVALIX.CALVALIXResources.StartScreenText;
            }
        }
        public string ButtonStartNewCalculationText
        {
            get
            {
                return Resources.CALVALIX.CALVALIXResources.StartNewCalculation;
            }
        }

        public string ButtonResumeCalculationText
        {
            get
            {
                return Resources.CALVALIX.CALVALIXResources.ResumeCalculation;
            }
        }


        public string ButtonEnterCodeText
        {
            get
            {
                return Resources.CALVALIX.CALVALIXResources.EnterCode;
            }
        }


        public bool ShowResumeButton
        {
            get
            {
                return showResumeButton;
            }
        }


    }
}
