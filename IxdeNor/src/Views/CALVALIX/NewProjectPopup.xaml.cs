/*
 * Popup page that loads its XAML layout, then lets a tap outside the popup close it on every
 * platform except Android.
 */
using Rg.Plugins.Popup.Pages;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxdeNor.Views.CALVALIX
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewProjectPopup : PopupPage
    {
        public NewProjectPopup()
        {
            // Running this first means the platform choice below overrides any background-tap
            // setting made in the XAML.
            InitializeComponent();
            //FOR ANDROID PURPOSE
            if (Device.RuntimePlatform == Device.Android)
            {
                CloseWhenBackgroundIsClicked = false;
            }
            else
            {
                CloseWhenBackgroundIsClicked = true;
            }
        }
    }
}
