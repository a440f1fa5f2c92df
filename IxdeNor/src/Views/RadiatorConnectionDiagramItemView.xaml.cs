/*
 * Shows an image inside a card. The bindable Source property is copied onto the inner Image
 * element whenever it changes, through the property-changed hook.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxdeNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RadiatorConnectionDiagramItemView : Controls.Card
    {
        /// <summary>
        /// The default is null, so the Image stays empty until Source is set. The two-way mode lets
        /// bindings to this property also receive values set from code.
        /// </summary>
        public static BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(RadiatorConnectionDiagramItemView), default(ImageSource), BindingMode.TwoWay);

        public ImageSource Source
        {
            get => (ImageSource)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        public RadiatorConnectionDiagramItemView()
        {
            InitializeComponent();
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            switch (propertyName)
            {
                // Only Source changes are copied to the Image. All other property names go to the
                // base handler alone.
                case nameof(Source):
                    UpdateImage();
                    break;
            }
        }

        void UpdateImage()
        {
            Image.Source = Source;
        }
    }
}
