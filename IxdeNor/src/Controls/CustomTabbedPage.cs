/*
 * Configures a tabbed page for Android only.
 */
using IxdeNor.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

namespace IxdeNor.Controls
{
    public class CustomTabbedPage : Xamarin.Forms.TabbedPage
    {
        public CustomTabbedPage()
        {
            // The tabs sit at the bottom, swiping between pages and smooth scrolling are turned
            // off, and the item colors come from the shared Colors helper.
            On<Android>()
                .SetToolbarPlacement(ToolbarPlacement.Bottom)
                .SetIsSwipePagingEnabled(false)
                .SetIsSmoothScrollEnabled(false)
                .SetBarItemColor(Colors.BlackTextSecondary)
                .SetBarSelectedItemColor(Colors.AccentLight);
        }
    }
}
