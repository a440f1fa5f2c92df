using System;
using Xamarin.Forms;
using IxdeNor.Helpers;

namespace IxdeNor.Controls
{
    /// <summary>
    /// A tappable frame. The platform renderer draws the background of the enabled or disabled
    /// state with a ripple, lifts the card by Elevation and reports taps and long presses through
    /// the Send* methods.
    /// </summary>
    public class Card : Frame, IButtonController
    {
        public event EventHandler Clicked;
        public event EventHandler LongPressed;

        public static BindableProperty InnerContentProperty = BindableProperty.Create(nameof(InnerContent), typeof(View), typeof(Card), default(View), propertyChanged: OnInnerContentChanged);
        public static BindableProperty EnabledBackgroundColorProperty = BindableProperty.Create(nameof(EnabledBackgroundColor), typeof(Color), typeof(Card), Colors.WhiteBackground);
        public static BindableProperty DisabledBackgroundColorProperty = BindableProperty.Create(nameof(DisabledBackgroundColor), typeof(Color), typeof(Card), Colors.WhiteBackground);
        public static BindableProperty EnabledBorderColorProperty = BindableProperty.Create(nameof(EnabledBorderColor), typeof(Color), typeof(Card), Color.Transparent);
        public static BindableProperty DisabledBorderColorProperty = BindableProperty.Create(nameof(DisabledBorderColor), typeof(Color), typeof(Card), Color.Transparent);
        public static BindableProperty BorderSizeProperty = BindableProperty.Create(nameof(BorderSize), typeof(double), typeof(Card), 0d);
        public static BindableProperty RippleColorProperty = BindableProperty.Create(nameof(RippleColor), typeof(Color), typeof(Card), Colors.BlackPlaceholder);
        public static BindableProperty ElevationProperty = BindableProperty.Create(nameof(Elevation), typeof(double), typeof(Card), 2d);

        /// <summary>
        /// The card's content; it becomes the frame's Content.
        /// </summary>
        public View InnerContent
        {
            get { return (View)GetValue(InnerContentProperty); }
            set { SetValue(InnerContentProperty, value); }
        }

        public Color EnabledBackgroundColor
        {
            get { return (Color)GetValue(EnabledBackgroundColorProperty); }
            set { SetValue(EnabledBackgroundColorProperty, value); }
        }

        public Color DisabledBackgroundColor
        {
            get { return (Color)GetValue(DisabledBackgroundColorProperty); }
            set { SetValue(DisabledBackgroundColorProperty, value); }
        }

        /// <summary>
        /// Transparent draws no border.
        /// </summary>
        public Color EnabledBorderColor
        {
            get { return (Color)GetValue(EnabledBorderColorProperty); }
            set { SetValue(EnabledBorderColorProperty, value); }
        }

        public Color DisabledBorderColor
        {
            get { return (Color)GetValue(DisabledBorderColorProperty); }
            set { SetValue(DisabledBorderColorProperty, value); }
        }

        /// <summary>
        /// In device-independent units, like CornerRadius.
        /// </summary>
        public double BorderSize
        {
            get { return (double)GetValue(BorderSizeProperty); }
            set { SetValue(BorderSizeProperty, value); }
        }

        public Color RippleColor
        {
            get { return (Color)GetValue(RippleColorProperty); }
            set { SetValue(RippleColorProperty, value); }
        }

        /// <summary>
        /// Zero keeps the card flat, also while pressed.
        /// </summary>
        public double Elevation
        {
            get { return (double)GetValue(ElevationProperty); }
            set { SetValue(ElevationProperty, value); }
        }

        public Card()
        {
            // The renderer draws the shadow by Elevation.
            HasShadow = false;
        }

        static void OnInnerContentChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((Card)bindable).Content = (View)newValue;
        }

        public void SendClicked()
        {
            Clicked?.Invoke(this, EventArgs.Empty);
        }

        public void SendLongPressed()
        {
            LongPressed?.Invoke(this, EventArgs.Empty);
        }

        public void SendPressed()
        {
            VisualStateManager.GoToState(this, "Pressed");
        }

        public void SendReleased()
        {
            // Back to Normal, or Disabled or Focused when that applies.
            ChangeVisualState();
        }
    }
}
