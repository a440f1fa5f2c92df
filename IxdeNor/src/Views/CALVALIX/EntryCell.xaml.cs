/*
 * Code-behind for a StackLayout whose XAML is compiled at build time, plus an empty Picker
 * subclass.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxdeNor.Views.CALVALIX
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EntryCell : StackLayout 
    {
        public EntryCell()
        {
            // Loads the child views declared in the paired XAML markup.
            InitializeComponent();
        }
    }

    public class InvisiblePicker : Picker
    {
    }

}
