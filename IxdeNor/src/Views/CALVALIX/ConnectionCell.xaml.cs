/*
 * A StackLayout view whose children come from its XAML, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxdeNor.Views.CALVALIX
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConnectionCell : StackLayout
    {
        public ConnectionCell()
        {
            // Builds the XAML-declared children; without this call the layout stays empty.
            InitializeComponent();
        }
    }
}
