/*
 * Code-behind for a StackLayout whose contents are declared in compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxdeNor.Views.CALVALIX
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PickerCell : StackLayout
    {
        public PickerCell()
        {
            // Builds the XAML-declared child views.
            InitializeComponent();
        }
    }
}
