/*
 * Exposes platform screen, status bar and navigation bar measurements, plus whether the navigation
 * bar is transparent.
 */
namespace IxdeNor.Dependencies
{
    public interface IDeviceDimensions
    {
        double ScreenHeight { get; }
        double ScreenWidth { get; }

        double StatusBarHeight { get; }
        double NavigationBarHeight { get; }

        bool IsNavigationBarTransparent { get; }
    }
}
