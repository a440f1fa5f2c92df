/*
 * Shows a radiator collection as a row: each time the binding context changes, the name label
 * takes the collection's name and turns accent-coloured if the collection is current.
 */
namespace IxdeNor.Views
{
    using Database.Models;
    using Helpers;

    public partial class ManualRadiatorCollectionItemView
    {
        public RadiatorCollection Collection => BindingContext as RadiatorCollection;

        public const int RowHeight = 52;

        public ManualRadiatorCollectionItemView()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            this.SetContent();
        }

        private void SetContent()
        {
            // A context that is null or not a RadiatorCollection leaves the label unchanged.
            if (this.Collection is null)
            {
                return;
            }

            this.NameLabel.Text

                  = this.Collection.Name;

            this.NameLabel.TextColor = this.Collection.Current
                ? Colors.AccentLight
                : Colors.BlackText;
        }
    }
}
