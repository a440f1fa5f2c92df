using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxdeNor.Views.CALVALIX
{
    /// <summary>
    /// List row for one Accessory: its description and article number, each after its label.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AccessoryCell : ViewCell
    {
        public AccessoryCell()
        {
            InitializeComponent();
        }
    }
}
