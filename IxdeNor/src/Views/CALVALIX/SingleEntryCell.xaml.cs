/*
 * Code-behind for a StackLayout whose children come from compiled XAML, loaded when the
 * constructor runs.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxdeNor.Views.CALVALIX
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SingleEntryCell : StackLayout
    {
        public SingleEntryCell()
        {
            InitializeComponent();
        }
    }
}
