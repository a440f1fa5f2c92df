/*
 * Shows a radiator image with a title and raises Clicked when the whole view is tapped or when its
 * image card reports a click. Title and Source are bindable properties, and OnPropertyChanged
 * copies their changes onto the label and the image. The constructor also pushes their current
 * values once. Both click routes end in SendClicked, so subscribers handle one event whatever the
 * source.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxdeNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RadiatorItemView : Grid, IButtonController
    {
        public event System.EventHandler Clicked;
        public event System.EventHandler LongPressed;

        public static BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(RadiatorItemView), default(string), BindingMode.TwoWay);
        public static BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(RadiatorItemView), default(ImageSource), BindingMode.TwoWay);

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public ImageSource Source
        {
            get => (ImageSource)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        public RadiatorItemView()
        {
            InitializeComponent();
            // The recognizer is attached to the grid itself, so a tap anywhere on the view raises
            // Clicked.
            GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    SendClicked();
                })
            });

            ImageCard.Clicked += (sender, e) =>
            {
                SendClicked();
            };

            // This must follow InitializeComponent, because TitleLabel and Image exist only after
            // the XAML loads. It shows the starting values even if no change notification has
            // fired yet.
            UpdateTitle();
            UpdateImage();
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            switch(propertyName)
            {
                case nameof(Title):
                    UpdateTitle();
                    break;
                case nameof(Source):
                    UpdateImage();
                    break;
            }
        }

        void UpdateTitle()
        {
            TitleLabel.Text = Title;
        }

        void UpdateImage()
        {
            Image.Source = Source;
        }

        public void SendClicked()
        {
            // The null-conditional call makes raising the event with no subscribers do nothing.
            // The sender is this view, even when the click came from ImageCard.
            Clicked?.Invoke(this, System.EventArgs.Empty);
        }

        public void SendLongPressed()
        {
            // Raises LongPressed with this view as sender and empty args. As with Clicked, nothing
            // happens when there are no subscribers.
            LongPressed?.Invoke(this, System.EventArgs.Empty);
        }

        public void SendPressed()
        {

        }

        public void SendReleased()
        {

        }
    }
}
