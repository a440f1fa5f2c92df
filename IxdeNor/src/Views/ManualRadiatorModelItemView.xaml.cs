/*
 * Shows a radiator model as a row: each time the binding context changes, the name label takes the
 * model's name and turns accent-coloured if the model is current.
 */
namespace IxdeNor.Views
{
    using Database.Models;
    using Helpers;

    public partial class ManualRadiatorModelItemView
    {
        public RadiatorModel Model => BindingContext as RadiatorModel;

        public const int RowHeight = 52;

        public ManualRadiatorModelItemView()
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
            // A null context, or one of another type, leaves the label as it was.
            if (this.Model is null)
            {
                return;
            }

            this.NameLabel.Text

                  = this.Model.Name;

            this.NameLabel.TextColor = this.Model.Current
                ? Colors.AccentLight
                : Colors.BlackText;
        }
    }
}
