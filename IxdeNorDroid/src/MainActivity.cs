using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace IxdeNor.Droid
{
    /// <summary>
    /// The Android start: sets up the libraries and the platform services, loads the shared App and
    /// hands it the links the app is opened with.
    /// </summary>
    [Activity(Label = "@string/app_name", Icon = "@drawable/icon", Theme = "@style/MainTheme",
        MainLauncher = true, Exported = true, LaunchMode = LaunchMode.SingleTop,
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize)]
    [IntentFilter(new[] { Intent.ActionView },
        Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable },
        DataScheme = "https", DataHost = "app.example", DataPath = "/radiatorcollections", AutoVerify = true)]
    public class MainActivity : FormsAppCompatActivity, Android.Views.View.IOnApplyWindowInsetsListener
    {
        private Dependencies.DeviceDimensions _deviceDimensions;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            Rg.Plugins.Popup.Popup.Init(this);
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            Forms.Init(this, savedInstanceState);
            FFImageLoading.Forms.Platform.CachedImageRenderer.Init(enableFastRenderer: true);
            Acr.UserDialogs.UserDialogs.Init(this);

            // App's field initialisers and constructor already ask DependencyService for these, so
            // they are registered before new App().
            DependencyService.Register<IxdeNor.Dependencies.IApp, Dependencies.App>();
            DependencyService.Register<IxdeNor.Dependencies.IAppVersion, Dependencies.AppVersion>();
            DependencyService.Register<IxdeNor.Dependencies.IArApp, Dependencies.ArApp>();
            DependencyService.Register<IxdeNor.Dependencies.ICalvalixApp, Dependencies.CalvalixApp>();
            DependencyService.Register<IxdeNor.Dependencies.Analytics, Dependencies.Analytics>();
            DependencyService.Register<IxdeNor.Dependencies.Localization, Dependencies.Localization>();
            DependencyService.Register<IxdeNor.Dependencies.FileSystem, Dependencies.FileSystem>();
            DependencyService.Register<IxdeNor.Dependencies.FileViewer, Dependencies.FileViewer>();

            // The window has no insets before it is attached; the listener sets the values again
            // once they arrive and whenever they change.
            _deviceDimensions = new Dependencies.DeviceDimensions(this, CurrentWindowInsets(), IsInMultiWindow());
            App.DeviceDimensions = _deviceDimensions;
            Window.DecorView.SetOnApplyWindowInsetsListener(this);

            LoadApplication(new App());

            HandleViewIntent(Intent);
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);

            HandleViewIntent(intent);
        }

        public WindowInsets OnApplyWindowInsets(Android.Views.View v, WindowInsets insets)
        {
            _deviceDimensions.SetValues(this, insets, IsInMultiWindow());

            return v.OnApplyWindowInsets(insets);
        }

        public override void OnMultiWindowModeChanged(bool isInMultiWindowMode, Configuration newConfig)
        {
            base.OnMultiWindowModeChanged(isInMultiWindowMode, newConfig);

            _deviceDimensions.SetValues(this, CurrentWindowInsets(), isInMultiWindowMode);
        }

        /// <summary>
        /// An open popup takes the back press first; without one the page navigation handles it.
        /// </summary>
        public override void OnBackPressed()
        {
            Rg.Plugins.Popup.Popup.SendBackPressed(base.OnBackPressed);
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        /// <summary>
        /// Links (VIEW intents, at launch or while running) go to the shared App; a plain launch
        /// carries none.
        /// </summary>
        private void HandleViewIntent(Intent intent)
        {
            if (intent?.Action == Intent.ActionView && intent.DataString != null)
            {
                App.Current.HandleUrl(new Uri(intent.DataString));
            }
        }

        private WindowInsets CurrentWindowInsets()
        {
            // RootWindowInsets exists from Android M on.
            return Build.VERSION.SdkInt >= BuildVersionCodes.M ? Window.DecorView.RootWindowInsets : null;
        }

        private bool IsInMultiWindow()
        {
            // Multi-window mode exists from Android N on.
            return Build.VERSION.SdkInt >= BuildVersionCodes.N && IsInMultiWindowMode;
        }
    }
}
