/*
 * Makes a picker's selected text invisible on Android by turning the native control's text color
 * transparent once the control exists.
 */
using Android.Content;
using Android.Graphics;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(IxdeNor.Views.CALVALIX.InvisiblePicker), typeof(IxdeNor.Droid.CustomRenderers.CALVALIX.InvisiblePickerRenderer))]

namespace IxdeNor.Droid.CustomRenderers.CALVALIX
{
    public class InvisiblePickerRenderer : PickerRenderer
    {
        public InvisiblePickerRenderer(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<Picker> e)
        {
            base.OnElementChanged(e);

            if (Control != null)
            {
                // The text is still set on the control but is drawn transparent.
                Control.SetTextColor(Android.Graphics.Color.Transparent);
            }
        }
    }
}
