using IxdeNor.ViewModels.CALVALIX;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxdeNor.Views.CALVALIX
{
    /// <summary>
    /// One tile of the two-column product family grid; the same layout as CollectionCell.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProductFamilyCell : StackLayout
    {
        public ProductFamilyCell()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Any non-null context must be a ProductFamilyCellViewModel.
            if (BindingContext != null)
            {
                ((ProductFamilyCellViewModel)BindingContext).UpdateProductFamilySelection();
            }
        }
    }
}
