using Xamarin.Forms;

namespace IxdeNor.Helpers.CALVALIX {
    /// <summary>
    /// The configurator's palette: white pages and cells, grey lines and hints, and one red
    /// accent for buttons, selections and the power still missing in a room.
    /// </summary>
    public static class Colors {
        public static readonly Color NavigationBarColor = Color.White;
        public static readonly Color ContentBackgroundColor = Color.White;
        public static readonly Color LightBackgroundColor = Color.FromHex("#F4F4F4");
        public static readonly Color LightLineColor = Color.FromHex("#E1E1E1");

        public static readonly Color DarkTextColor = Color.FromHex("#222222");
        public static readonly Color GreyTextColor = Color.FromHex("#8C8C8C");
        public static readonly Color MediumLightTextColor = Color.FromHex("#A8A8A8");
        public static readonly Color ErrorColor = Color.FromHex("#D0021B");

        public static readonly Color ButtonColor = Color.FromHex("#C8102E");
        public static readonly Color ButtonDisabledColor = Color.FromHex("#D5D5D5");
        public static readonly Color ButtonTextColor = Color.White;
        public static readonly Color PhoneNumberColor = ButtonColor;
        public static readonly Color PowerColor = ButtonColor;

        public static readonly Color TabbarTextColor = DarkTextColor;
        public static readonly Color TabSliderNormalColor = LightLineColor;
        public static readonly Color TabSliderSelectedColor = ButtonColor;
    }
}
