/*
 * Wraps Xamarin.Essentials Preferences in typed getters and setters that all add the calvalix_
 * prefix to the key. It also supplies a Json.NET trace writer that reports only exceptions.
 * Setters skip input they treat as empty instead of storing it, and getters return a type default
 * when a key is absent, so an unset value reads the same as a stored default.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Diagnostics;
using Xamarin.Essentials;

namespace IxdeNor.Helpers.CALVALIX {
    public class JsonSerializerTraceWriter : ITraceWriter {
        /// <summary>
        /// Verbose lets every trace message through to Trace, which then drops all but those
        /// carrying an exception.
        /// </summary>
        public TraceLevel LevelFilter => System.Diagnostics.TraceLevel.Verbose;

        public void Trace(TraceLevel level, string message, Exception ex) {
            if (ex != null) {
                System.Diagnostics.Debug.WriteLine(ex.Message);
            }
        }
    }

    public static class Settings {
        /// <summary>
        /// Every key gets the "calvalix_" prefix, so reads must go through this class to find the same
        /// entry. Null, empty or whitespace values and keys are silently ignored rather than
        /// stored.
        /// </summary>
        public static void Set(string value, string key) {
            if (string.IsNullOrWhiteSpace(value) || string.IsNullOrWhiteSpace(key)) return;

            Preferences.Set("calvalix_" + key, value);
        }

        public static void Set(bool value, string key) {
            if (string.IsNullOrWhiteSpace(key)) return;

            Preferences.Set("calvalix_" + key, value);
        }

        public static void Set(int value, string key) {
            // -1 acts as a no-value marker and is never stored, so any earlier value under the key
            // stays in place.
            if (value == -1 || string.IsNullOrWhiteSpace(key)) return;

            Preferences.Set("calvalix_" + key, value);
        }

        public static void Set(double value, string key) {
            if (value == -1 || string.IsNullOrWhiteSpace(key)) return;

            Preferences.Set("calvalix_" + key, value);
        }

        public static void Set(DateTime value, string key) {
            if (string.IsNullOrWhiteSpace(key)) return;

            Preferences.Set("calvalix_" + key, value);
        }

        public static void SetJson(string value, string key) {
            // Only null is rejected here, so an empty string is stored, unlike in Set(string).
            if (value == null || key == null) return;

            Preferences.Set("calvalix_" + key, value);
        }

        public static string GetString(string key) {
            return Preferences.Get("calvalix_" + key, string.Empty);
        }

        public static bool GetBool(string key) {
            return Preferences.Get("calvalix_" + key, false);
        }

        public static int GetInt(string key) {
            return Preferences.Get("calvalix_" + key, 0);
        }

        public static double GetDouble(string key) {
            return Preferences.Get("calvalix_" + key, 0d);
        }

        public static DateTime GetDateTime(string key) {
            // A missing key reads as DateTime.MinValue, which callers can test for to detect an
            // unset date.
            return Preferences.Get("calvalix_" + key, DateTime.MinValue);
        }

        public static string GetJson(string key) {
            return Preferences.Get("calvalix_" + key, string.Empty);
        }

        public static void Remove(string key) {
            Preferences.Remove("calvalix_" + key);
        }
    }
}
