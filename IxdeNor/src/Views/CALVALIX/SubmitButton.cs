/*
 * Button subclass that sets fixed styling at construction: rounded corners, text size, shared
 * colors and a bold font.
 */
using IxdeNor.Helpers.CALVALIX;
using Xamarin.Forms;

namespace IxdeNor.Views.CALVALIX
{
    public class SubmitButton : Button
    {
        public SubmitButton()
        {
            BorderRadius = 4;
            FontSize = 20;
            BackgroundColor = Colors.ButtonColor;
            TextColor = Colors.ButtonTextColor;
            // Any platform other than Android gets the iOS bold font.
            FontFamily = Device.RuntimePlatform == Device.Android ? Constants.BoldFontAndroid : Constants.BoldFontiOS;
        }
    }
}
