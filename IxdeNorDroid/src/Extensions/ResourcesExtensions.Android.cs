using Android.Content.Res;
using Android.Util;

namespace IxdeNor.Droid.Extensions
{
    /// <summary>
    /// Unit conversions that use the display metrics of the given resources.
    /// </summary>
    public static class ResourcesExtensions
    {
        /// <summary>
        /// Density-independent pixels to pixels; for example 4 dp is 12 px at density 3.
        /// </summary>
        public static float DpToPx(this Resources resources, double dp)
        {
            return TypedValue.ApplyDimension(ComplexUnitType.Dip, (float)dp, resources.DisplayMetrics);
        }
    }
}
