using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxdeNor.Views.CALVALIX
{
    /// <summary>
    /// List row for one Article: height, width and power. The header article shows the column
    /// titles in bold and no arrow; a tap runs the article's TappedCommand.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DimensionsCell : ViewCell
    {
        public DimensionsCell()
        {
            InitializeComponent();
        }
    }
}
