/*
 * Returns the Android package name as the application id.
 */
using Android.App;
using IxdeNor.Dependencies;

namespace IxdeNor.Droid.Dependencies
{
    public class App : IApp
    {
        public string ApplicationId => Application.Context.PackageName;
    }
}
