/*
 * Launches a separate configurator app when one is installed, or otherwise sends the user to an
 * https dynamic link for it. Installation is detected by whether any activity resolves the app's
 * custom URL scheme.
 */
using System;
using Android.App;
using Android.Content;
using IxdeNor.Dependencies;
using Uri = Android.Net.Uri;

namespace IxdeNor.Droid.Dependencies
{
    public class CalvalixApp : ICalvalixApp
    {
        private const string CustomScheme = "vascopcf";
        private const string PackageName = "com.zenmerex.calvalix";
        private const string AppHost = "productconfigurator.app.example";
        private const string DynamicLinkHost = "pcflinks.example";
        public bool IsInstalled
        {
            get
            {
                try
                {
                    // A non-null resolved activity means some installed app handles this scheme.
                    var appIntent = new Intent(Intent.ActionView, Uri.Parse($"{CustomScheme}://"));

                    var resolvedActivity = appIntent.ResolveActivity(Application.Context.ApplicationContext.PackageManager);

                    return resolvedActivity != null;
                }
                catch (Exception ex)
                {
                    // The error is written to the console and the property reports the app as not
                    // installed.
                    Console.WriteLine($"Failed to check for CALVALIX app: {ex}");
                }

                return false;
            }
        }

        /// <summary>
        /// Both routes start from the application context, so each intent needs the NewTask flag.
        /// </summary>
        public void Open()
        {
            if (IsInstalled)
            {
                // open downloaded CALVALIX-app
                var appIntent = new Intent(Intent.ActionView, CreateAppUrl(CustomScheme));
                appIntent.AddFlags(ActivityFlags.NewTask | ActivityFlags.SingleTop);
                Application.Context.StartActivity(appIntent);
            }
            else
            {
                // go to play store
                var builder = new Uri.Builder();
                builder.Scheme("https");
                builder.Authority(DynamicLinkHost);
                // Unlike the AR app, no path is set, so the dynamic link wraps only the https app
                // root in link and names the package in apn.
                builder.AppendQueryParameter("link", CreateAppUrl("https").ToString());
                builder.AppendQueryParameter("apn", PackageName);

                var playstoreIntent = new Intent(Intent.ActionView, builder.Build());
                playstoreIntent.AddFlags(ActivityFlags.NewTask | ActivityFlags.SingleTop);
                Application.Context.StartActivity(playstoreIntent);
            }
        }

        private Uri CreateAppUrl(string scheme)
        {
            var builder = new Uri.Builder();
            builder.Scheme(scheme);
            builder.Authority(AppHost);
            return builder.Build();
        }
    }
}
