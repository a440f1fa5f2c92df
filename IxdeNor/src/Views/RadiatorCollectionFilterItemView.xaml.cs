/*
 * Shows one collection filter row: each binding-context change copies the filter's name into a
 * label. The label uses the light accent colour when the filter is current and black text
 * otherwise. A null or non-filter context leaves the label as it was.
 */
using Xamarin.Forms.Xaml;

using IxdeNor.Controls;
using IxdeNor.Models;

namespace IxdeNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RadiatorCollectionFilterItemView : Card
    {
        public const int RowHeight = 52;

        public RadiatorCollectionFilter Filter
        {
            get { return BindingContext as RadiatorCollectionFilter; }
        }

        public RadiatorCollectionFilterItemView()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            SetContent();
        }

        private void SetContent()
        {
            if (Filter == null)
            {
                return;
            }

            NameLabel.Text = Filter.Name;
            NameLabel.TextColor = Filter.Current ? Helpers.Colors.AccentLight : Helpers.Colors.BlackText;
        }
    }
}
