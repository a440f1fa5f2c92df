/*
 * Measures screen size, status bar height and navigation bar height in density-independent units
 * for shared layout code. The constructor fills the values at once, and SetValues can be called
 * again, for example with new insets or a change of multi-window mode. Both bars are reported as 0
 * in multi-window mode.
 */
using Android.App;
using Android.OS;
using Android.Util;
using Android.Views;
using IxdeNor.Dependencies;
using IxdeNor.Helpers;

namespace IxdeNor.Droid.Dependencies
{
    public class DeviceDimensions : IDeviceDimensions
    {
        #region Interface Properties

        public double ScreenHeight { get; private set; }
        public double ScreenWidth { get; private set; }
        public double StatusBarHeight { get; private set; }
        public double NavigationBarHeight { get; private set; }
        /// <summary>
        /// Always false on this platform.
        /// </summary>
        public bool IsNavigationBarTransparent => false;

        #endregion

        public DeviceDimensions(Activity activity, WindowInsets windowInsets, bool isInMultiWindowMode)
        {
            SetValues(activity, windowInsets, isInMultiWindowMode);
        }

        public void SetValues(Activity activity, WindowInsets windowInsets, bool isInMultiWindowMode)
        {
            var resources = activity.Resources;
            var display = activity.Display;

            // Without resources or a display the method returns early, so all values stay as they
            // were; on the first call that means 0.
            if (resources == null || display == null)
            {
                return;
            }

            var viewDisplayMetrics = new DisplayMetrics();
            display.GetRealMetrics(viewDisplayMetrics);

            // Full display pixels are divided by density to give dp; for example, 1080 px at
            // density 3 gives a width of 360.
            ScreenHeight = viewDisplayMetrics.HeightPixels / viewDisplayMetrics.Density;
            ScreenWidth = viewDisplayMetrics.WidthPixels / viewDisplayMetrics.Density;

            // In multi-window mode both bars count as 0 and the inset measurements below are
            // skipped.
            if (isInMultiWindowMode)
            {
                StatusBarHeight = 0;
                NavigationBarHeight = 0;
                return;
            }

            // get the height of the status bar
            var statusBarHeightIdent = resources.GetIdentifier("status_bar_height", "dimen", "android");
            // GetIdentifier returns 0 when the system dimension is not found, and then
            // StatusBarHeight keeps its previous value.
            if (statusBarHeightIdent > 0)
            {
                StatusBarHeight = resources.GetDimensionPixelSize(statusBarHeightIdent) / viewDisplayMetrics.Density;
            }

            // get the height of the navigation bar
            // only devices with 3 button navigation mode should have a visible navigation bar

            var windowNavBarHeight = 0;

            if (windowInsets != null)
            {
                if (Build.VERSION.SdkInt >= BuildVersionCodes.R)
                {
                    // From Android 11 on, the bottom inset of the system bars is used.
                    windowNavBarHeight = windowInsets.GetInsets(WindowInsets.Type.SystemBars()).Bottom;
                }
                else if (Build.VERSION.SdkInt >= BuildVersionCodes.Q)
                {
                    // On Android 10, the larger of the system-window bottom inset and the gesture
                    // bottom inset is used.
                    windowNavBarHeight = System.Math.Max(windowInsets.SystemWindowInsetBottom, windowInsets.SystemGestureInsets.Bottom);
                }
                else
                {
                    windowNavBarHeight = System.Math.Max(windowInsets.SystemWindowInsetBottom, windowInsets.StableInsetBottom);
                }
            }

            // DensityDpi / 160 is the scale from pixels to dp; for example, 144 px at 480 dpi
            // gives 48. With null insets the height becomes 0.
            NavigationBarHeight = windowNavBarHeight / ((int)viewDisplayMetrics.DensityDpi / 160f);
        }
    }
}
