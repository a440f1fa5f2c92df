/*
 * Backs a popup where a ten-character code is typed and sent to the CALVALIX API service. The view
 * forwards each text change to TextChanged, which caps the text at ten characters, spreads it over
 * ten single-character labels and refreshes the start button colour. Tapping start runs
 * TappedStart, which checks and formats the code, logs in first if there is no session, requests
 * the configuration and on success restarts the app with it. Each failure there shows an alert and
 * raises OnChangeFocus(true). The close command pops the popup, and tapping the popup raises
 * OnSwitchFocus.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Rg.Plugins.Popup.Services;
using IxdeNor.Resources.CALVALIX;
using IxdeNor.Services.CALVALIX;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxdeNor.ViewModels.CALVALIX
{
    public class EnterCodeViewModel : BaseViewModel
    {
        public delegate void EnteredCodeHandler(string code);
        public event EnteredCodeHandler OnEnteredCode;

        /// <summary>
        /// Raised with true after every failed start attempt, whether the characters were invalid,
        /// the login failed or the configuration request failed.
        /// </summary>
        public delegate void ChangeFocusHandler(bool focussed);
        public event ChangeFocusHandler OnChangeFocus;

        public event Action OnSwitchFocus;

        /// <summary>
        /// Each label starts as "_" and returns to "_" whenever the text no longer reaches its
        /// position, so deleting characters restores the underscores.
        /// </summary>
        private string codeLabel1Text = "_";
        private string codeLabel2Text = "_";
        private string codeLabel3Text = "_";
        private string codeLabel4Text = "_";
        private string codeLabel5Text = "_";
        private string codeLabel6Text = "_";
        private string codeLabel7Text = "_";
        private string codeLabel8Text = "_";
        private string codeLabel9Text = "_";
        private string codeLabel10Text = "_";

        /// <summary>
        /// Wraps the three private handlers as bindable commands; the handlers are async void, so
        /// Execute returns before their awaited work ends.
        /// </summary>
        public EnterCodeViewModel()
        {
            this.tappedCloseButton = new Command(this.TappedClose);
            this.tappedStartButton = new Command(this.TappedStart);
            this.tappedPopupButton = new Command(this.TappedPopup);

            
        }

        private System.Windows.Input.ICommand tappedCloseButton;
        public System.Windows.Input.ICommand TappedCloseButton { get => this.tappedCloseButton; }

        private System.Windows.Input.ICommand tappedStartButton;
        public System.Windows.Input.ICommand TappedStartButton { get => this.tappedStartButton; }

        private System.Windows.Input.ICommand tappedPopupButton;
        public System.Windows.Input.ICommand TappedPopupButton { get => this.tappedPopupButton; }

        private async void TappedClose()
        {
            // Only on Android the pop waits 300 ms after the tap; other platforms pop at once.
            if (Device.RuntimePlatform == Device.Android) await Task.Delay(300);

            this.ClosePopup(true);
        }

        /// <summary>
        /// Pops the topmost page of the Rg.Plugins.Popup navigation stack; callers do not wait for
        /// it because this method is async void.
        /// </summary>
        private async void ClosePopup(bool animated = true)
        {
            await PopupNavigation.Instance.PopAsync(animated);
        }

        //tapped on popup to request focus for textfield
        private void TappedPopup()
        {
            this.OnSwitchFocus?.Invoke();
        }

        /// <summary>
        /// Does nothing unless exactly ten characters are held, the same length at which
        /// ButtonBackgroundColor switches from the disabled colour.
        /// </summary>
        private async void TappedStart()
        {
            if (entryValue != null && entryValue.Length == 10)
            {
                // Upper-casing before the check lets lower-case letters pass the A-Z rule, and the
                // upper-cased text also replaces the stored entryValue.
                entryValue = entryValue.ToUpper();

                if(!CodeEntryHasValidCharacters(entryValue))
                {
                    await App.Current.MainPage.DisplayAlert(CALVALIXResources.CodeInvalidTitle, CALVALIXResources.CodeInvalidDescription, null, CALVALIXResources.OK);
                    this.OnChangeFocus?.Invoke(true);
                    return;
                }

                // Splits the ten characters 3-3-4 with hyphens, e.g. "abc123def4" becomes
                // "ABC-123-DEF4".
                var codeString = entryValue.Substring(0, 3) + "-" + entryValue.Substring(3, 3) + "-" + entryValue.Substring(6, 4);
                // The loading overlay stays up through the optional login and the configuration
                // request, and every path hides it before an alert is shown.
                UserDialogs.Instance.ShowLoading(CALVALIXResources.ConnectingToServer);

                // Becomes true only when this attempt had to log in, and is passed on to the
                // restart call.
                bool getDealersAndCollection = false;
                if (!App.Current.CALVALIXApiService.IsLoggedIn())
                {
                    getDealersAndCollection = true;
                    // A failed login stops here, so the configuration request is never sent
                    // without a session.
                    if (await App.Current.CALVALIXApiService.LoginAsync() != LoginResult.Succeeded)
                    {
                        UserDialogs.Instance.HideLoading();
                        await App.Current.MainPage.DisplayAlert(CALVALIXResources.Error, CALVALIXResources.GettingConfigurationFailed, null, CALVALIXResources.OK);
                        OnChangeFocus?.Invoke(true);
                        return;
                    }
                }

                // Sent only after the character check and, when needed, a successful login.
                var success = await App.Current.CALVALIXApiService.GetConfigurationWithCode(codeString);
                UserDialogs.Instance.HideLoading();

                if (!success)
                {
                    await App.Current.MainPage.DisplayAlert(CALVALIXResources.Error, CALVALIXResources.GettingConfigurationFailed, null, CALVALIXResources.OK);
                    OnChangeFocus?.Invoke(true);
                    return;
                }

                //success, so restart mainview.
                App.Current.CALVALIXRestartAppWithFetchedConfiguration(getDealersAndCollection);
            }
        }

        private bool CodeEntryHasValidCharacters(string codeString)
        {
            // The + needs at least one character and the anchors reject anything outside A-Z and
            // 0-9, so "ABC-123456" fails on its hyphen; null also fails.
            return codeString != null && System.Text.RegularExpressions.Regex.Match(codeString, "^[A-Z0-9]+$").Success;
        }

        private string entryText;
        private string entryValue;
        /// <summary>
        /// Its setter stores the value without raising PropertyChanged; TextChanged truncates it
        /// and TappedStart upper-cases it.
        /// </summary>
        public string EntryValue { get => entryValue; set => entryValue = value; }

        /// <summary>
        /// For text over ten characters, the first ten are stored and EntryValue is announced so
        /// bindings read back the shortened text; shorter text leaves entryValue as it is.
        /// </summary>
        public void TextChanged(Object sender, TextChangedEventArgs e)
        {
            if (e.NewTextValue != null && e.NewTextValue.Length > 10)
            {
                this.entryValue = e.NewTextValue.Substring(0, 10);
                this.OnPropertyChanged("EntryValue");
            }

            // Each label setter picks its own position from the whole text, so passing the same
            // string to all ten is intended; e.g. "ab" fills labels 1 and 2 with "A" and "B" and
            // leaves the rest "_", as null text leaves all ten.
            CodeLabel1Text = e.NewTextValue?.ToUpper();
            CodeLabel2Text = e.NewTextValue?.ToUpper();
            CodeLabel3Text = e.NewTextValue?.ToUpper();
            CodeLabel4Text = e.NewTextValue?.ToUpper();
            CodeLabel5Text = e.NewTextValue?.ToUpper();
            CodeLabel6Text = e.NewTextValue?.ToUpper();
            CodeLabel7Text = e.NewTextValue?.ToUpper();
            CodeLabel8Text = e.NewTextValue?.ToUpper();
            CodeLabel9Text = e.NewTextValue?.ToUpper();
            CodeLabel10Text = e.NewTextValue?.ToUpper();
            this.OnPropertyChanged("CodeLabel1Text");
            this.OnPropertyChanged("CodeLabel2Text");
            this.OnPropertyChanged("CodeLabel3Text");
            this.OnPropertyChanged("CodeLabel4Text");
            this.OnPropertyChanged("CodeLabel5Text");
            this.OnPropertyChanged("CodeLabel6Text");
            this.OnPropertyChanged("CodeLabel7Text");
            this.OnPropertyChanged("CodeLabel8Text");
            this.OnPropertyChanged("CodeLabel9Text");
            this.OnPropertyChanged("CodeLabel10Text");
            // Announced after the labels because the colour depends on entryValue's length, which
            // the truncation above may have changed.
            this.OnPropertyChanged("ButtonBackgroundColor");
        }

        /// <summary>
        /// Fixed resource text; it never changes, so no change notification is raised for it.
        /// </summary>
        public string TitleText
        {
            get
            {
                return CALVALIXResources.EnterCodeTitle;
            }
        }

        public string DescriptionText
        {
            get
            {
                return CALVALIXResources.EnterCodeDescription;
            }
        }

        public string ButtonText
        {
            get
            {
                return CALVALIXResources.EnterCodeButtonText;
            }
        }

        /// <summary>
        /// Exactly ten characters gives ButtonColor; null or any other length gives
        /// ButtonDisabledColor, e.g. nine characters keeps the disabled colour.
        /// </summary>
        public Color ButtonBackgroundColor
        {
            get
            {

                if (entryValue == null || entryValue.Length != 10)
                {
                    return ButtonDisabledColor;
                }

                return ButtonColor;
            }
        }

        /// <summary>
        /// Keeps only the first character of the text; null or empty text gives "_".
        /// </summary>
        public string CodeLabel1Text
        {
            get => this.codeLabel1Text;
            set
            {
                if (value == null)
                {
                    this.codeLabel1Text = "_";
                }
                else if (value.Length >= 1)
                {
                    this.codeLabel1Text = value.Substring(0, 1);
                }
                else
                {
                    this.codeLabel1Text = "_";
                }
            }
        }
        /// <summary>
        /// Needs at least two characters to show the one at index 1, otherwise "_".
        /// </summary>
        public string CodeLabel2Text
        {
            get => this.codeLabel2Text;
            set
            {
                if (value == null)
                {
                    this.codeLabel2Text = "_";
                }
                else if (value.Length >= 2)
                {
                    this.codeLabel2Text = value.Substring(1, 1);
                }
                else
                {
                    this.codeLabel2Text = "_";
                }
            }
        }
        /// <summary>
        /// Needs at least three characters to show the one at index 2, otherwise "_".
        /// </summary>
        public string CodeLabel3Text
        {
            get => this.codeLabel3Text;
            set
            {
                if (value == null)
                {
                    this.codeLabel3Text = "_";
                }
                else if (value.Length >= 3)
                {
                    this.codeLabel3Text = value.Substring(2, 1);
                }
                else
                {
                    this.codeLabel3Text = "_";
                }
            }
        }

        /// <summary>
        /// Same rule as the other labels, for index 3 with at least four characters.
        /// </summary>
        public string CodeLabel4Text
        {
            get => this.codeLabel4Text;
            set
            {
                if (value == null)
                {
                    this.codeLabel4Text = "_";
                }
                else if (value.Length >= 4)
                {
                    this.codeLabel4Text = value.Substring(3, 1);
                }
                else
                {
                    this.codeLabel4Text = "_";
                }
            }
        }
        public string CodeLabel5Text
        {
            get => this.codeLabel5Text;
            set
            {
                if (value == null)
                {
                    this.codeLabel5Text = "_";
                }
                else if (value.Length >= 5)
                {
                    this.codeLabel5Text = value.Substring(4, 1);
                }
                else
                {
                    this.codeLabel5Text = "_";
                }
            }
        }
        /// <summary>
        /// Same rule, for index 5 with at least six characters.
        /// </summary>
        public string CodeLabel6Text
        {
            get => this.codeLabel6Text;
            set
            {
                if (value == null)
                {
                    this.codeLabel6Text = "_";
                }
                else if (value.Length >= 6)
                {
                    this.codeLabel6Text = value.Substring(5, 1);
                }
                else
                {
                    this.codeLabel6Text = "_";
                }
            }
        }
        public string CodeLabel7Text
        {
            get => this.codeLabel7Text;
            set
            {
                if (value == null)
                {
                    this.codeLabel7Text = "_";
                }
                else if (value.Length >= 7)
                {
                    this.codeLabel7Text = value.Substring(6, 1);
                }
                else
                {
                    this.codeLabel7Text = "_";
                }
            }
        }
        public string CodeLabel8Text
        {
            get => this.codeLabel8Text;
            set
            {
                if (value == null)
                {
                    this.codeLabel8Text = "_";
                }
                else if (value.Length >= 8)
                {
                    this.codeLabel8Text = value.Substring(7, 1);
                }
                else
                {
                    this.codeLabel8Text = "_";
                }
            }
        }
        /// <summary>
        /// Same rule, for index 8 with at least nine characters.
        /// </summary>
        public string CodeLabel9Text
        {
            get => this.codeLabel9Text;
            set
            {
                if (value == null)
                {
                    this.codeLabel9Text = "_";
                }
                else if (value.Length >= 9)
                {
                    this.codeLabel9Text = value.Substring(8, 1);
                }
                else
                {
                    this.codeLabel9Text = "_";
                }
            }
        }

        /// <summary>
        /// Constant 26 whatever the entered text, so bindings to it never need refreshing.
        /// </summary>
        public int FontSize
        {
            get
            {
                return 26;
            }
        }

        /// <summary>
        /// Last position: shows index 9 only when the full ten characters are present, otherwise
        /// "_".
        /// </summary>
        public string CodeLabel10Text
        {
            get => this.codeLabel10Text; set
            {
                if (value == null)
                {
                    this.codeLabel10Text = "_";
                }
                else if (value.Length >= 10)
                {
                    this.codeLabel10Text = value.Substring(9, 1);
                }
                else
                {
                    this.codeLabel10Text = "_";
                }
            }
        }
    }
}
