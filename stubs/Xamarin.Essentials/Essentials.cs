// Stand-in for the platform half of Xamarin.Essentials (the package's netstandard build throws
// NotImplementedInReferenceAssemblyException): Preferences persisted to a JSON file in a folder
// that the host chooses, and Browser and Launcher that record and print the URI they were asked
// to open. Only the members that the app calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Xamarin.Essentials
{
    public enum BrowserLaunchMode
    {
        SystemPreferred = 0,
        External = 1
    }

    public static class Preferences
    {
        static readonly object gate = new object();
        static string folder;
        static Dictionary<string, string> values;

        /// <summary>
        /// The folder of preferences.json; by default the setting IXDENOR_DATA, else a temporary
        /// folder. Setting it reloads the values from that folder.
        /// </summary>
        public static string Folder
        {
            get => folder ?? (folder = Environment.GetEnvironmentVariable("IXDENOR_DATA") ?? Path.Combine(Path.GetTempPath(), "ixdenor"));
            set
            {
                lock (gate)
                {
                    folder = value;
                    values = null;
                }
            }
        }

        static string FilePath => Path.Combine(Folder, "preferences.json");

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                {
                    values = File.Exists(FilePath)
                        ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath)) ?? new Dictionary<string, string>()
                        : new Dictionary<string, string>();
                }
                return values;
            }
        }

        static void Save()
        {
            Directory.CreateDirectory(Folder);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values, Formatting.Indented));
        }

        static T Read<T>(string key, T defaultValue, Func<string, T> parse)
        {
            lock (gate)
            {
                return Values.TryGetValue(key, out var text) && text != null ? parse(text) : defaultValue;
            }
        }

        static void Write(string key, string text)
        {
            lock (gate)
            {
                // As on the phones, a null value removes the key.
                if (text == null)
                    Values.Remove(key);
                else
                    Values[key] = text;
                Save();
            }
        }

        public static bool ContainsKey(string key)
        {
            lock (gate)
                return Values.ContainsKey(key);
        }

        public static void Remove(string key)
        {
            lock (gate)
            {
                if (Values.Remove(key))
                    Save();
            }
        }

        public static void Clear()
        {
            lock (gate)
            {
                Values.Clear();
                Save();
            }
        }

        public static string Get(string key, string defaultValue) => Read(key, defaultValue, t => t);
        public static bool Get(string key, bool defaultValue) => Read(key, defaultValue, bool.Parse);
        public static int Get(string key, int defaultValue) => Read(key, defaultValue, t => int.Parse(t, CultureInfo.InvariantCulture));
        public static long Get(string key, long defaultValue) => Read(key, defaultValue, t => long.Parse(t, CultureInfo.InvariantCulture));
        public static double Get(string key, double defaultValue) => Read(key, defaultValue, t => double.Parse(t, CultureInfo.InvariantCulture));
        public static DateTime Get(string key, DateTime defaultValue) => Read(key, defaultValue, t => DateTime.FromBinary(long.Parse(t, CultureInfo.InvariantCulture)));

        public static void Set(string key, string value) => Write(key, value);
        public static void Set(string key, bool value) => Write(key, value.ToString());
        public static void Set(string key, int value) => Write(key, value.ToString(CultureInfo.InvariantCulture));
        public static void Set(string key, long value) => Write(key, value.ToString(CultureInfo.InvariantCulture));
        public static void Set(string key, double value) => Write(key, value.ToString("R", CultureInfo.InvariantCulture));
        public static void Set(string key, DateTime value) => Write(key, value.ToBinary().ToString(CultureInfo.InvariantCulture));
    }

    /// <summary>What the stand-in phone was asked to open, in order.</summary>
    public static class OpenedUris
    {
        static readonly List<string> all = new List<string>();

        public static event Action<string> Opened;

        public static IReadOnlyList<string> All
        {
            get { lock (all) return all.ToArray(); }
        }

        internal static Task Record(string kind, string uri)
        {
            lock (all)
                all.Add(uri);
            Console.WriteLine($"[{kind}] {uri}");
            Opened?.Invoke(uri);
            return Task.CompletedTask;
        }
    }

    public static class Browser
    {
        public static Task OpenAsync(string uri) => OpenAsync(new Uri(uri), BrowserLaunchMode.SystemPreferred);
        public static Task OpenAsync(Uri uri) => OpenAsync(uri, BrowserLaunchMode.SystemPreferred);
        public static Task OpenAsync(string uri, BrowserLaunchMode launchMode) => OpenAsync(new Uri(uri), launchMode);
        /// <summary>
        /// Unlike Xamarin.Essentials, which opens the page in a browser, this opens nothing: it
        /// records the absolute form of the URI through OpenedUris, ignores the launch mode and
        /// returns an already completed task.
        /// </summary>
        public static Task OpenAsync(Uri uri, BrowserLaunchMode launchMode) => OpenedUris.Record("browser", uri.AbsoluteUri);
    }

    public static class Launcher
    {
        public static Task OpenAsync(string uri) => OpenAsync(new Uri(uri));
        /// <summary>
        /// Launcher here also opens nothing, unlike the library, which hands the URI to the system;
        /// it records the URI as it was written rather than its absolute form.
        /// </summary>
        public static Task OpenAsync(Uri uri) => OpenedUris.Record("launcher", uri.OriginalString);
    }
}
