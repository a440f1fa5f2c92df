/*
 * Code-behind for a StackLayout whose child views are declared in its XAML markup.
 */
using IxdeNor.Helpers.CALVALIX;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxdeNor.Views.CALVALIX
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectCollectionCell : StackLayout
    {
        public SelectCollectionCell()
        {
            // Builds the child views declared in the XAML; they don't exist before this call.
            InitializeComponent();
        }
    }
}
