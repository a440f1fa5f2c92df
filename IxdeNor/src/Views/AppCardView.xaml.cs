/*
 * Shows a card with an upper-cased title, an optional subtitle and an icon, each driven by a
 * bindable property. The constructor builds the child controls and pushes the current values once.
 * After that, any change to one of the four properties arrives in OnPropertyChanged, which calls
 * the single update method that copies that value onto its child control.
 */
using System;
using System.Runtime.CompilerServices;
using IxdeNor.Controls;
using Xamarin.Forms;

namespace IxdeNor.Views
{
    public partial class AppCardView : Card
    {
        /// <summary>
        /// Each value lives in the bindable-property system, so bindings and styles can set it.
        /// Setting it raises OnPropertyChanged with the property's name.
        /// </summary>
        public static BindableProperty TitleProperty = BindableProperty.Create(
            nameof(Title), typeof(string), typeof(AppCardView), default(string));

        public static BindableProperty SubTitleProperty = BindableProperty.Create(
            nameof(SubTitle), typeof(string), typeof(AppCardView), default(string));

        public static BindableProperty IconSourceProperty = BindableProperty.Create(
            nameof(IconSource), typeof(ImageSource), typeof(AppCardView), default(ImageSource));

        public static BindableProperty IconInsetProperty = BindableProperty.Create(
            nameof(IconInset), typeof(Thickness), typeof(AppCardView), null);

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public string SubTitle
        {
            get { return (string)GetValue(SubTitleProperty); }
            set { SetValue(SubTitleProperty, value); }
        }

        public ImageSource IconSource
        {
            get { return (ImageSource)GetValue(IconSourceProperty); }
            set { SetValue(IconSourceProperty, value); }
        }

        public Thickness IconInset
        {
            get { return (Thickness)GetValue(IconInsetProperty); }
            set { SetValue(IconInsetProperty, value); }
        }

        public AppCardView()
        {
            // The child controls must exist before the update calls below write to them. Those
            // calls then apply values, including defaults, that were set before any change
            // notification could reach this view.
            InitializeComponent();

            UpdateIcon();
            UpdateIconInset();
            UpdateTitle();
            UpdateSubTitle();
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // Only these four names trigger a refresh; every other property change stops at the
            // base handler.
            if (propertyName == nameof(Title))
                UpdateTitle();
            else if (propertyName == nameof(SubTitle))
                UpdateSubTitle();
            else if (propertyName == nameof(IconSource))
                UpdateIcon();
            else if (propertyName == nameof(IconInset))
                UpdateIconInset();
        }

        void UpdateTitle()
        {
            // A null Title stays null instead of throwing; for example, "Settings" is shown as
            // "SETTINGS".
            TitleLabel.Text = Title?.ToUpper();
        }

        void UpdateSubTitle()
        {
            SubTitleLabel.Text = SubTitle;
            // An empty or whitespace-only subtitle, such as " ", hides the label so it takes up no
            // space in the layout.
            SubTitleLabel.IsVisible = !String.IsNullOrWhiteSpace(SubTitle);
        }

        void UpdateIcon()
        {
            IconImage.Source = IconSource;
        }

        void UpdateIconInset()
        {
            // The inset becomes the image's outer margin, which moves the icon in from the card's
            // edges.
            IconImage.Margin = IconInset;
        }
    }
}
