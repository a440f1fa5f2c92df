/*
 * View model for an add-collection cell. It exposes a tap command wired to OnTapped, a fixed
 * first-column width of 14 and the localized add-collection label, all read-only.
 */
using Xamarin.Forms;
using IxdeNor;
using IxdeNor.Helpers.CALVALIX;
using System.Windows.Input;
namespace IxdeNor.ViewModels.CALVALIX
{
    public class SelectCollectionCellViewModel : BaseViewModel
    {
        private ICommand tapCommand;
        public SelectCollectionCellViewModel()
        {
            tapCommand = new Command(OnTapped);
        }
        public ICommand TapCommand
        {
            get
            {
                return tapCommand;
            }
        }

        private void OnTapped()
        {
        }

        public int WidthFirstColumn
        {
            get
            {
                return 14;
            }
        }

        public string AddCollectionText
        {
            get
            {
                return Resources.CALVALIX.CALVALIXResources.AddCollection;
            }
        }
    }
}
