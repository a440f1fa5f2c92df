/*
 * Code-behind for a XAML cell view; the constructor only loads its markup.
 */
using IxdeNor.Helpers.CALVALIX;

namespace IxdeNor.Views.CALVALIX
{
    public partial class TitleSubtitleCell
    {
        public TitleSubtitleCell()
        {
            InitializeComponent();
        }
    }
}
