/*
 * Code-behind for a StackLayout whose child views come from XAML compiled at build time; the
 * constructor just loads that markup.
 */
using IxdeNor.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxdeNor.Pages.CALVALIX
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HouseContentPage : StackLayout
    {
        public HouseContentPage()
        {
            InitializeComponent();
        }
    }
}
