/*
 * Backs a popup that asks for a project name. Start needs a non-empty Value1 and then restarts the
 * app with that name as its configuration. Close pops the popup.
 */
using System.Windows.Input;
using IxdeNor.Resources.CALVALIX;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using System.Threading.Tasks;

namespace IxdeNor.ViewModels.CALVALIX
{
    public class NewProjectViewModel : BaseViewModel
    {

        ICommand tappedCloseButton;
        ICommand tappedStartButton;
        bool isClosing;

        string name;

        public NewProjectViewModel()
        {
            tappedCloseButton = new Command(TappedClose);
            tappedStartButton = new Command(TappedStart);
        }

        public ICommand TappedCloseButton { get { return tappedCloseButton; } }
        public ICommand TappedStartButton { get { return tappedStartButton; } }

        /// <summary>
        /// isClosing is set only here and never cleared. So only the first close on Android waits
        /// 250 ms before the popup is popped.
        /// </summary>
        async void TappedClose()
        {
            if (Device.RuntimePlatform == Device.Android && !isClosing)
            {
                isClosing = true;
                await Task.Delay(250);
            }
            ClosePopup();
        }

        async void ClosePopup(bool animated = true)
        {
            await PopupNavigation.Instance.PopAsync(animated);
        }

        async void TappedStart()
        {
            // A null or empty name shows an alert with only a title and does not restart.
            if (string.IsNullOrEmpty(Value1))
            {
                await App.Current.MainPage.DisplayAlert(CALVALIXResources.FillInNameTitle, null, null, CALVALIXResources.OK);
                return;
            }
            App.Current.CALVALIXRestartAppWithNewConfiguration(Value1);
        }

        public string StartButtonTitle
        {
            get
            {
                return CALVALIXResources.StartCalculation;
            }
        }

        public string TitleText
        {
            get
            {
                return CALVALIXResources.NewProjectTitle;
            }
        }

        public string DescriptionText
        {
            get
            {
                return CALVALIXResources.NewProjectDescription;
            }
        }

        public string Value1
        {

            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }
    }
}
