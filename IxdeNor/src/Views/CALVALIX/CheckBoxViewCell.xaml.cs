using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxdeNor.Views.CALVALIX
{
    /// <summary>
    /// List row version of CheckBoxCell, bound to a CheckboxViewCellViewModel; a tap anywhere on
    /// the row runs its TappedCommand.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CheckBoxViewCell : ViewCell
    {
        public CheckBoxViewCell()
        {
            InitializeComponent();
        }
    }
}
