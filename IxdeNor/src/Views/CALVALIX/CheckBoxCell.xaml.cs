/*
 * Code-behind for a compiled-XAML StackLayout; its constructor only loads the markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxdeNor.Views.CALVALIX
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CheckBoxCell : StackLayout
    {

        public CheckBoxCell()
        {
            InitializeComponent();
        }
    }
}
