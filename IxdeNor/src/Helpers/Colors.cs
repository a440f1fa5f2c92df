using Xamarin.Forms;

namespace IxdeNor.Helpers
{
    /// <summary>
    /// The main app's palette. The Black* colours are black with an alpha, so they keep their
    /// weight on any light background.
    /// </summary>
    public static class Colors
    {
        public static readonly Color Accent = Color.FromHex("#A6192E");
        public static readonly Color AccentLight = Color.FromHex("#D22630");
        public static readonly Color Background = Color.FromHex("#F2F1F0");

        public static readonly Color BlackText = Color.FromHex("#DE000000");
        public static readonly Color BlackTextSecondary = Color.FromHex("#8A000000");
        public static readonly Color BlackTextHint = Color.FromHex("#61000000");
        public static readonly Color BlackPlaceholder = Color.FromHex("#42000000");
        public static readonly Color BlackDivider = Color.FromHex("#1F000000");

        public static readonly Color ButtonBorderGray = Color.FromHex("#D8D8D8");
        public static readonly Color WhiteBackground = Color.White;
        public static readonly Color WhiteText = Color.White;
    }
}
