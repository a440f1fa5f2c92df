/*
 * Detects, checks device support for, and launches a separate AR app. Whether the app is installed
 * is decided by whether any activity handles its custom URL scheme. Open uses that check to choose
 * between two routes. If installed, it launches the app directly with a custom-scheme URL. If not,
 * it opens an https dynamic link that wraps the same path as an https URL and names the app's
 * package.
 */
using System;
using Android.App;
using Android.Content;
using Uri = Android.Net.Uri;
using Google.AR.Core;
using IxdeNor.Dependencies;

namespace IxdeNor.Droid.Dependencies
{
    public class ArApp : IArApp
    {
        private const string CustomScheme = "vascoar";
        private const string PackageName = "eu.zenmerex.ar";
        private const string AppHost = "ar.app.example";
        private const string DynamicLinkHost = "links.app.example";
        private const string DynamicLinkPath = "/ar/";

        public bool IsInstalled
        {
            get
            {
                try
                {
                    // Only the bare scheme is resolved; a non-null activity means some installed
                    // app declares this scheme.
                    var appIntent = new Intent(Intent.ActionView, Uri.Parse($"{CustomScheme}://"));

                    var resolvedActivity = appIntent.ResolveActivity(Application.Context.ApplicationContext.PackageManager);

                    return resolvedActivity != null;
                }
                catch (Exception ex)
                {
                    // Any failure is logged and reported as not installed rather than thrown to
                    // the caller.
                    Console.WriteLine($"Failed to check for AR-app: {ex}");
                }

                return false;
            }
        }

        public async System.Threading.Tasks.Task<bool> IsSupported()
        {
            // ARCore may report a transient state while it is still checking, so availability is
            // polled up to 10 times, 200 ms apart, which is about two seconds.
            for (var i = 0; i < 10; ++i)
            {
                var availability = ArCoreApk.Instance.CheckAvailability(Application.Context);
                if (!availability.IsTransient)
                {
                    // The first non-transient answer is final; if every poll is transient, the
                    // method returns false.
                    return availability.IsSupported;
                }
                await System.Threading.Tasks.Task.Delay(200);
            }

            return false;
        }

        public void Open(string path = null)
        {
            if (IsInstalled)
            {
                // open downloaded app
                var appIntent = new Intent(Intent.ActionView, CreateAppUrl(CustomScheme, path));
                // NewTask is required because the activity is started from the application context
                // rather than from an activity.
                appIntent.AddFlags(ActivityFlags.NewTask | ActivityFlags.SingleTop);
                Application.Context.StartActivity(appIntent);
            }
            else
            {
                // go to play store
                var builder = new Uri.Builder();
                builder.Scheme("https");
                builder.Authority(DynamicLinkHost);
                builder.Path(DynamicLinkPath);
                // The link parameter carries the https form of the app URL and apn names the
                // package to install.
                builder.AppendQueryParameter("link", CreateAppUrl("https", path).ToString());
                builder.AppendQueryParameter("apn", PackageName);

                var playstoreIntent = new Intent(Intent.ActionView, builder.Build());
                playstoreIntent.AddFlags(ActivityFlags.NewTask | ActivityFlags.SingleTop);
                Application.Context.StartActivity(playstoreIntent);
            }
        }

        private Uri CreateAppUrl(string scheme, string path)
        {
            var builder = new Uri.Builder();
            builder.Scheme(scheme);
            builder.Authority(AppHost);
            builder.Path(path);
            return builder.Build();
        }
    }
}
