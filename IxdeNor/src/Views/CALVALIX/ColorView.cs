/*
 * Shows one selectable colour swatch: an image loaded from the option's ImagePath URI above a
 * small centred label with its ColorCode. Tapping the image raises OnColorSelected with the stored
 * ColorOption, but the view does not change its own look on a tap, so a caller must call
 * SetSelected to mark it. Selected means a 3-unit padding and a bold platform font; unselected
 * means zero padding and the regular font.
 */
using System;
using IxdeNor.Helpers.CALVALIX;
using IxdeNor.Models.CALVALIX;
using Xamarin.Forms;

namespace IxdeNor.Views.CALVALIX
{
    public class ColorView : StackLayout
    {
        public ColorOption Color;
        bool isSelected = false;
        Image image;
        private Label label;
        public event ColorSelectedHandler OnColorSelected;
        public delegate void ColorSelectedHandler(ColorOption color);

        /// <summary>
        /// Padding lets the white background show as a thin border around the image when selected;
        /// zero padding hides it.
        /// </summary>
        private Thickness paddingNotSelected = new Thickness(0, 0, 0, 0);
        private Thickness paddingSelected = new Thickness(3, 3, 3, 3);

        public ColorView(ColorOption colorOption, ColorSelectedHandler _onColorSelected, bool isSelected = false)
        {
            Orientation = StackOrientation.Vertical;
            VerticalOptions = LayoutOptions.FillAndExpand;
            BackgroundColor = Xamarin.Forms.Color.White;

            this.Color = colorOption;
            // A null handler leaves the event empty, and the null-conditional invoke on tap then
            // does nothing.
            OnColorSelected += _onColorSelected;
            if (isSelected)
            {
                Padding = this.paddingSelected;
            }
            else
            {
                Padding = this.paddingNotSelected;
            }

            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += (s, e) =>
            {
                // Reads the Color field at tap time, so reassigning Color later changes what a tap
                // reports.
                OnColorSelected?.Invoke(this.Color);
            };

            image = new Image();
            image.Aspect = Aspect.AspectFill;
            image.HorizontalOptions = LayoutOptions.FillAndExpand;
            image.VerticalOptions = LayoutOptions.FillAndExpand;
            // new Uri throws if ImagePath is null or not an absolute URI, so construction fails
            // for such options.
            image.Source = ImageSource.FromUri(new Uri(colorOption.ImagePath));
            // Only the image takes taps; the label below it does not.
            image.GestureRecognizers.Add(tapGestureRecognizer);
            Children.Add(image);

            label = new Label();
            label.TextColor = Xamarin.Forms.Color.Black;
            label.FontSize = 12;
            label.Text = colorOption.ColorCode;
            label.HorizontalTextAlignment = TextAlignment.Center;
            label.VerticalTextAlignment = TextAlignment.Start;
            label.MinimumHeightRequest = 14;
            label.HeightRequest = 14;
            label.Margin = new Thickness(0, 0, 0, 4);

            label.FontFamily = FontFamily(isSelected);

            Children.Add(label);
        }

        /// <summary>
        /// Android gets the Android font constants; any other platform gets the iOS ones.
        /// </summary>
        private string FontFamily(bool isSelected)
        {
            if (isSelected)
            {
                return Device.RuntimePlatform == Device.Android ? Constants.BoldFontAndroid : Constants.BoldFontiOS;
            }

            return Device.RuntimePlatform == Device.Android ? Constants.RegularFontAndroid : Constants.RegularFontiOS;
        }

        public void SetSelected(bool _isSelected)
        {
            isSelected = _isSelected;
            if (isSelected)
            {
                Padding = this.paddingSelected;
                // Forces a new layout pass so the changed padding resizes the image at once.
                ForceLayout();
            }
            else
            {
                Padding = this.paddingNotSelected;
                ForceLayout();
            }

            label.FontFamily = FontFamily(isSelected);
        }
    }
}
