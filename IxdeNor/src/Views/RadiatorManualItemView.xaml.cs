/*
 * Card that shows a radiator manual's name, a status line with its size in megabytes, and a
 * download icon, refilled each time its binding context changes.
 */
using IxdeNor.Controls;
using IxdeNor.Database.Models;
using IxdeNor.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxdeNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RadiatorManualItemView : Card
    {
        public RadiatorManualItemView()
        {
            InitializeComponent();
        }
        public RadiatorManual Manual => BindingContext as RadiatorManual;
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // Runs after the base call so Manual already reflects the new context.
            SetContent();
        }

        void SetContent()
        {
            // A context that is not a RadiatorManual leaves the labels as they were.
            if (Manual == null)
                return;
            NameLabel.Text = Manual.Name;
            var desc = AppResources.RadiatorManualDescription;
            if (Manual.DownloadedAt != null)
            {
                if (Manual.DownloadedAt < Manual.UpdatedAt)
                    desc = AppResources.RadiatorManualDescriptionUpdateAvailable;
                else
                    desc = AppResources.RadiatorManualDescriptionDownloaded;
            }
            // FileSize divided by 1,000,000, so 2,500,000 becomes 2.5.
            DescriptionLabel.Text = string.Format(desc, (Manual.FileSize / 1000000.0));
            // The icon stays visible until any download has happened, even when an update exists.
            DownloadImage.IsVisible = Manual.DownloadedAt == null;
        }
    }
}
