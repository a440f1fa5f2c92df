// Stand-in for the phone's settings and installed apps: what differs from one phone to another.
// Defaults come from the environment (the host), tests set them per phone; the device reads them
// live, so a test can change one while the app runs (e.g. install the AR app).
using System;
using System.IO;

namespace IxdeNor.Platform
{
    public sealed class PhoneOptions
    {
        /// <summary>The app's data folder (preferences, database, files): IXDENOR_DATA, else a fresh temporary folder.</summary>
        public string DataFolder { get; set; } = Environment.GetEnvironmentVariable("IXDENOR_DATA")
            ?? Path.Combine(Path.GetTempPath(), "ixdenor-" + Guid.NewGuid().ToString("N"));

        /// <summary>Device.RuntimePlatform: IXDENOR_PLATFORM, else Android.</summary>
        public string RuntimePlatform { get; set; } = Environment.GetEnvironmentVariable("IXDENOR_PLATFORM") ?? Xamarin.Forms.Device.Android;

        /// <summary>The phone's system language: IXDENOR_CULTURE, else en-GB.</summary>
        public string SystemCulture { get; set; } = Environment.GetEnvironmentVariable("IXDENOR_CULTURE") ?? "en-GB";

        /// <summary>The installed build's version name ("name-stage-revision"): IXDENOR_VERSION, else the app assembly's version.</summary>
        public string AppVersion { get; set; } = Environment.GetEnvironmentVariable("IXDENOR_VERSION")
            ?? typeof(Dependencies.IApp).Assembly.GetName().Version.ToString(3);

        /// <summary>Whether the AR app is installed: IXDENOR_AR_APP=installed.</summary>
        public bool ArAppInstalled { get; set; } = Environment.GetEnvironmentVariable("IXDENOR_AR_APP") == "installed";

        /// <summary>Whether the phone supports AR: true unless IXDENOR_AR_SUPPORTED=false.</summary>
        public bool ArSupported { get; set; } = Environment.GetEnvironmentVariable("IXDENOR_AR_SUPPORTED") != "false";

        /// <summary>Whether the configurator app is installed: IXDENOR_CALVALIX_APP=installed.</summary>
        public bool CalvalixAppInstalled { get; set; } = Environment.GetEnvironmentVariable("IXDENOR_CALVALIX_APP") == "installed";

        /// <summary>Whether the phone has an app that opens files (FileViewer.ViewFile's answer).</summary>
        public bool CanViewFiles { get; set; } = true;

        /// <summary>Where the phone prints what it does (opened apps, files, crashes); null prints nothing.</summary>
        public TextWriter Output { get; set; } = Console.Out;

        /// <summary>How long a command waits for its target to appear (and WaitFor for its text).</summary>
        public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(10);

        /// <summary>How long the app must stay without activity to count as idle.</summary>
        public TimeSpan Quiet { get; set; } = TimeSpan.FromMilliseconds(100);
    }
}
