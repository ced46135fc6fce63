// Stands in for Plugin.Settings.CrossSettings of Xam.Plugins.Settings. Instead of Android's
// SharedPreferences, values live in settings.json in the app's data folder (CAREWORKER_DATA):
// read at first use, written on every change, so a second start remembers them.
using System;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        static readonly Lazy<ISettings> current = new Lazy<ISettings>(() => new JsonFileSettings(SettingsFile()));

        public static ISettings Current => current.Value;

        static string SettingsFile()
        {
            var dir = Environment.GetEnvironmentVariable("CAREWORKER_DATA");
            if (string.IsNullOrEmpty(dir))
                dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "CareWorker");
            Directory.CreateDirectory(dir);
            return Path.Combine(dir, "settings.json");
        }
    }

    /// <summary>Settings kept as one JSON object in a file.</summary>
    public class JsonFileSettings : ISettings
    {
        readonly object gate = new object();
        readonly string path;
        JObject values;

        public JsonFileSettings(string path)
        {
            this.path = path;
        }

        JObject Values
        {
            get
            {
                if (values == null)
                {
                    values = new JObject();
                    if (File.Exists(path))
                    {
                        try { values = JObject.Parse(File.ReadAllText(path)); }
                        catch (JsonException) { values = new JObject(); }
                    }
                }
                return values;
            }
        }

        T Get<T>(string key, T defaultValue)
        {
            lock (gate)
            {
                var token = Values[key];
                if (token == null || token.Type == JTokenType.Null)
                    return defaultValue;
                try { return token.ToObject<T>(); }
                catch (Exception) { return defaultValue; }
            }
        }

        bool Set(string key, JToken value)
        {
            lock (gate)
            {
                if (value == null || value.Type == JTokenType.Null)
                    Values.Remove(key);
                else
                    Values[key] = value;
                Save();
                return true;
            }
        }

        void Save()
        {
            var tmp = path + ".tmp";
            File.WriteAllText(tmp, Values.ToString(Formatting.Indented));
            if (File.Exists(path))
                File.Replace(tmp, path, null);
            else
                File.Move(tmp, path);
        }

        /// <summary>
        /// The plugin's getters and setters also take an optional file name and come in long,
        /// float, double, decimal, DateTime and Guid forms, beside Remove and Contains; only
        /// string, int and bool exist here.
        /// </summary>
        public string GetValueOrDefault(string key, string defaultValue) => Get(key, defaultValue);
        public int GetValueOrDefault(string key, int defaultValue) => Get(key, defaultValue);
        public bool GetValueOrDefault(string key, bool defaultValue) => Get(key, defaultValue);

        // As on Android, storing a null string removes the key.
        public bool AddOrUpdateValue(string key, string value) => Set(key, value == null ? null : new JValue(value));
        public bool AddOrUpdateValue(string key, int value) => Set(key, new JValue(value));
        public bool AddOrUpdateValue(string key, bool value) => Set(key, new JValue(value));

        /// <summary>
        /// The plugin's Clear takes an optional file name; this one takes none and empties
        /// settings.json.
        /// </summary>
        public void Clear()
        {
            lock (gate)
            {
                Values.RemoveAll();
                Save();
            }
        }
    }
}
