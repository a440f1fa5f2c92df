// Stand-in for the phone's side of IxdeNor.Dependencies (on Android: IxdeNorDroid/src/
// Dependencies): each does the device's work plainly. Other apps are opened through the
// Launcher (which records and prints the URI), files are "viewed" by reporting them, storage is
// a folder under the phone's data folder.
using System;
using System.IO;
using System.Threading.Tasks;
using IxdeNor.Dependencies;
using Xamarin.Essentials;

namespace IxdeNor.Platform
{
    sealed class DeviceApp : IApp
    {
        /// <summary>The package name of the app on the phone.</summary>
        public string ApplicationId => "eu.zenmerex.ixdenor";
    }

    /// <summary>
    /// The installed build's version name, read as on Android: "name-stage-revision", for example
    /// "2.1.0-beta-42" gives Name "2.1.0", Stage "BETA", Revision "42".
    /// </summary>
    sealed class DeviceAppVersion : IAppVersion
    {
        readonly Phone phone;

        public DeviceAppVersion(Phone phone)
        {
            this.phone = phone;
        }

        public override string Version => phone.Options.AppVersion;
        public override string Name => Version.Split('-')[0];

        public override string Stage
        {
            get
            {
                var splits = Version.Split('-');
                if (splits.Length < 2)
                    return Stages.PROD;
                switch (splits[1].ToUpperInvariant())
                {
                    case Stages.DEBUG:
                        return Stages.DEBUG;
                    case Stages.DEV:
                        return Stages.DEV;
                    case Stages.ALPHA:
                        return Stages.ALPHA;
                    case Stages.BETA:
                        return Stages.BETA;
                    default:
                        return Stages.PROD;
                }
            }
        }

        public override string Revision
        {
            get
            {
                var splits = Version.Split('-');
                return splits.Length >= 3 ? splits[2] : null;
            }
        }
    }

    /// <summary>
    /// The companion AR app: opened by its custom scheme when installed, else the store link that
    /// carries the same path. Installed and supported are the phone's options.
    /// </summary>
    sealed class DeviceArApp : IArApp
    {
        readonly Phone phone;

        public DeviceArApp(Phone phone)
        {
            this.phone = phone;
        }

        public bool IsInstalled => phone.Options.ArAppInstalled;

        public Task<bool> IsSupported()
        {
            return Task.FromResult(phone.Options.ArSupported);
        }

        public void Open(string path = null)
        {
            if (IsInstalled)
                Launcher.OpenAsync(AppUrl("vascoar", "ar.app.example", path));
            else
                Launcher.OpenAsync("https://links.app.example/ar/?link=" + Uri.EscapeDataString(AppUrl("https", "ar.app.example", path))
                    + "&apn=eu.zenmerex.ar");
        }

        internal static string AppUrl(string scheme, string host, string path)
        {
            // With a host, the path is absolute; no path gives the host alone.
            return scheme + "://" + host + (path == null ? "" : "/" + path.TrimStart('/'));
        }
    }

    /// <summary>The product configurator app: its custom scheme when installed, else its store link.</summary>
    sealed class DeviceCalvalixApp : ICalvalixApp
    {
        readonly Phone phone;

        public DeviceCalvalixApp(Phone phone)
        {
            this.phone = phone;
        }

        public bool IsInstalled => phone.Options.CalvalixAppInstalled;

        public void Open()
        {
            if (IsInstalled)
                Launcher.OpenAsync(DeviceArApp.AppUrl("vascopcf", "productconfigurator.app.example", null));
            else
                Launcher.OpenAsync("https://pcflinks.example/?link=" + Uri.EscapeDataString(DeviceArApp.AppUrl("https", "productconfigurator.app.example", null))
                    + "&apn=com.zenmerex.calvalix");
        }
    }

    /// <summary>A fixed phone: 360 x 740 dp, a 24 dp status bar and a 48 dp navigation bar (three buttons).</summary>
    sealed class DeviceDimensions : IDeviceDimensions
    {
        public double ScreenHeight => 740;
        public double ScreenWidth => 360;
        public double StatusBarHeight => 24;
        public double NavigationBarHeight => 48;
        public bool IsNavigationBarTransparent => false;
    }

    /// <summary>The app's private storage: "databases" and "files/manuals" under the data folder.</summary>
    sealed class DeviceFileSystem : FileSystem
    {
        readonly Phone phone;

        public DeviceFileSystem(Phone phone)
        {
            this.phone = phone;
        }

        public override string DatabaseFolder => Path.Combine(phone.Options.DataFolder, "databases");
        public override string ManualFilesFolder => Path.Combine(phone.Options.DataFolder, "files", "manuals");
    }

    /// <summary>Hands the file to a viewer app: the phone reports it; false when it has no app for files.</summary>
    sealed class DeviceFileViewer : FileViewer
    {
        readonly Phone phone;

        public DeviceFileViewer(Phone phone)
        {
            this.phone = phone;
        }

        public override bool ViewFile(string filePath)
        {
            if (!phone.Options.CanViewFiles)
            {
                phone.Report("view file (no app for it): " + filePath);
                return false;
            }
            phone.Report("view file: " + filePath);
            return true;
        }
    }
}
