/*
 * Lays a page's content into three hosts from the XAML: a scroll view for InnerContent, a fixed
 * content view, and an overlay view. It also adds a status-bar-high box whose opacity follows the
 * scroll position. Because of ContentProperty, child elements written in XAML go to InnerContent,
 * so they land in the scroll view. Each content setter hides its host when given null. The box's
 * color is copied in the constructor and again on each StatusBarColor change. Its height is set in
 * the constructor and on each appearance.
 */
using System.Runtime.CompilerServices;
using IxdeNor.Helpers;
using Xamarin.Forms;

namespace IxdeNor.Controls
{
    [ContentProperty(nameof(InnerContent))]
    public partial class CustomContentPage : ContentPage
    {
        /// <summary>
        /// The default is Colors.Background. Setting a value raises OnPropertyChanged, which
        /// recolors the overlay box.
        /// </summary>
        public static BindableProperty StatusBarColorProperty = BindableProperty.Create(nameof(StatusBarColor), typeof(Color), typeof(CustomContentPage), Colors.Background, BindingMode.OneWay);
        public Color StatusBarColor
        {
            get { return (Color)GetValue(StatusBarColorProperty); }
            set { SetValue(StatusBarColorProperty, value); }
        }

        /// <summary>
        /// The default -1.0 is a sentinel: ScrollView_Scrolled then uses the device status bar
        /// height as the scroll distance.
        /// </summary>
        public static BindableProperty StatusBarScrollOffsetProperty = BindableProperty.Create(nameof(StatusBarScrollOffset), typeof(double), typeof(CustomContentPage), -1.0, BindingMode.OneWay);
        public double StatusBarScrollOffset
        {
            get { return (double)GetValue(StatusBarScrollOffsetProperty); }
            set { SetValue(StatusBarScrollOffsetProperty, value); }
        }

        public static BindableProperty LightNavigationBarProperty = BindableProperty.Create(nameof(LightNavigationBar), typeof(bool), typeof(CustomContentPage), true, BindingMode.OneWay);
        public bool LightNavigationBar
        {
            get { return (bool)GetValue(LightNavigationBarProperty); }
            set { SetValue(LightNavigationBarProperty, value); }
        }

        /// <summary>
        /// Passing null clears the scroll view and hides it, so an empty scroll area takes no
        /// input.
        /// </summary>
        public View InnerContent
        {
            get
            {
                return ScrollView.Content;
            }
            set
            {
                ScrollView.Content = value;
                ScrollView.IsVisible = value != null;
            }
        }

        /// <summary>
        /// Content placed here does not scroll. It is shown only when non-null.
        /// </summary>
        public View InnerNonScrollingContent
        {
            get
            {
                return ContentView.Content;
            }
            set
            {
                ContentView.Content = value;
                ContentView.IsVisible = value != null;
            }
        }

        public View OverlayContent
        {
            get
            {
                return OverlayContentView.Content;
            }
            set
            {
                OverlayContentView.Content = value;
                // The check runs after the assignment, so the view is visible exactly when the new
                // content is non-null.
                OverlayContentView.IsVisible = OverlayContentView.Content != null;
            }
        }

        protected ScrollView ContentScrollView => ScrollView;

        public CustomContentPage()
        {
            InitializeComponent();

            ScrollView.Scrolled += ScrollView_Scrolled;
            // The color is copied once here because OnPropertyChanged only handles later changes
            // to StatusBarColor.
            StatusBarBoxViewOverlay.BackgroundColor = StatusBarColor;

            SetViewPositions();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // This runs on every appearance, so the overlay height is taken from the current
            // StatusBarHeight value each time.
            SetViewPositions();
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == nameof(StatusBarColor))
                StatusBarBoxViewOverlay.BackgroundColor = StatusBarColor;
        }

        private void ScrollView_Scrolled(object sender, ScrolledEventArgs e)
        {
            double statusBarScrollOffset = StatusBarScrollOffset;
            // Example: with the sentinel and a status bar height of 24, a ScrollY of 12 gives an
            // opacity of 0.5, and a ScrollY of 24 gives 1.
            if (statusBarScrollOffset == -1.0)
                statusBarScrollOffset = App.DeviceDimensions.StatusBarHeight;

            StatusBarBoxViewOverlay.Opacity = e.ScrollY / statusBarScrollOffset;
        }

        private void SetViewPositions()
        {
            // The box is placed at the origin with a height equal to the status bar height. How
            // the width value 1 is read depends on the layout flags set in the XAML.
            AbsoluteLayout.SetLayoutBounds(StatusBarBoxViewOverlay, new Rectangle(0, 0, 1, App.DeviceDimensions.StatusBarHeight));
        }
    }
}
