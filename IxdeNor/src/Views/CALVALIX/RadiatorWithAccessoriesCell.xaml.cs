/*
 * Code-behind for a StackLayout whose content is declared in compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxdeNor.Views.CALVALIX
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RadiatorWithAccessoriesCell : StackLayout
    {
        public RadiatorWithAccessoriesCell()
        {
            // Loads the XAML-declared children into this layout.
            InitializeComponent();
        }
    }
}
