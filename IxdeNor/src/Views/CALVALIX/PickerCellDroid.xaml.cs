/*
 * Code-behind for a StackLayout whose XAML markup is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxdeNor.Views.CALVALIX
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PickerCellDroid : StackLayout
    {
        public PickerCellDroid()
        {
            // Builds the children declared in the XAML; they do not exist before this call.
            InitializeComponent();
        }
    }
}
