using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxdeNor.Views.CALVALIX
{
    /// <summary>
    /// A radiator of a room without accessories, bound to a RadiatorViewModel: RadiatorWithAccessoriesCell
    /// without the accessories button.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RadiatorCell : StackLayout
    {
        public RadiatorCell()
        {
            InitializeComponent();
        }
    }
}
