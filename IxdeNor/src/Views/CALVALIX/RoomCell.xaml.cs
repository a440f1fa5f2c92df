/*
 * A list cell whose content comes from compiled XAML markup.
 */
using IxdeNor.Helpers.CALVALIX;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxdeNor.Views.CALVALIX
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RoomCell : ViewCell
    {
        public RoomCell()
        {
            // Without this call, the cell has no views.
            InitializeComponent();
        }
    }
}
