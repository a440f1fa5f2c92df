/*
 * Adds a bindable BelowStatusBar flag, true by default, to a ScrollView. Its value is only stored
 * here.
 */
using Xamarin.Forms;

namespace IxdeNor.Controls
{
    public class CustomScrollView : ScrollView
    {
        public static BindableProperty BelowStatusBarProperty = BindableProperty.Create(nameof(BelowStatusBar), typeof(bool), typeof(CustomScrollView), true, BindingMode.OneWay);
        public bool BelowStatusBar
        {
            get { return (bool)GetValue(BelowStatusBarProperty); }
            set { SetValue(BelowStatusBarProperty, value); }
        }
    }
}
