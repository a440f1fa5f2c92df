/*
 * Shows one radiator dimension row: each time the binding context changes, it writes the width,
 * height and optional depth into a label. When the dimension is not available in AR, it greys the
 * text, disables the card and shows the unavailable label.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using IxdeNor.Controls;
using IxdeNor.Models;

namespace IxdeNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RadiatorArDimensionItemView : Card
    {
        public const int RowHeight = 52;

        public RadiatorModelDimension Dimension
        {
            get { return BindingContext as RadiatorModelDimension; }
        }

        public RadiatorArDimensionItemView()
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
            // A null or non-dimension context leaves the previous label text and colours in place.
            if (Dimension == null)
            {
                return;
            }

            // Depth decides which resource format is used, but all three values are always passed,
            // so the two-value format just leaves the third unused.
            DimensionLabel.Text = string.Format(Dimension.Depth.HasValue
                ? IxdeNor.Resources.AppResources.CollectionModelArDimensionWithDepth : IxdeNor.Resources.AppResources.CollectionModelArDimension,
                Dimension.Width, Dimension.Height, Dimension.Depth);

            DimensionLabel.TextColor = UnavailableLabel.TextColor = Dimension.AvailableInAr ? Helpers.Colors.BlackText : Helpers.Colors.BlackTextHint;
            IsEnabled = Dimension.AvailableInAr;
            UnavailableLabel.IsVisible = !Dimension.AvailableInAr;

            // The enclosing cell is disabled too only when this view is the direct child of a
            // ViewCell.
            if (Parent is ViewCell viewCell)
            {
                viewCell.IsEnabled = Dimension.AvailableInAr;
            }
        }
    }
}
