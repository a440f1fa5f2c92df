/*
 * A XAML-defined stack layout that asks its bound view model to refresh the collection selection
 * each time it gets a non-null binding context.
 */
using IxdeNor.ViewModels.CALVALIX;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxdeNor.Views.CALVALIX
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CollectionCell : StackLayout
    {
        private bool setupFirstTime;

        public CollectionCell()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // A null context skips the refresh, and any non-null context that is not a
            // CollectionCellViewModel makes the cast throw.
            if (BindingContext != null)
            {
                setupFirstTime = true;
                ((CollectionCellViewModel)BindingContext).UpdateCollectionSelection();
            }
        }
    }
}
