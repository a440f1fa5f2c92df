/*
 * Subclass of Xamarin.Forms NavigationPage with no added behavior; each constructor just forwards
 * to the matching base constructor.
 */
namespace IxdeNor.Pages.CALVALIX
{
    using IxdeNor.Helpers.CALVALIX;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    public class CustomNavigationPage : NavigationPage
    {
        public CustomNavigationPage() : base()
        {
          
        }

        public CustomNavigationPage(Page page) : base(page)
        {

        }

    }
}
