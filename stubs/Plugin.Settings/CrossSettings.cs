// Stand-in for Xam.Plugins.Settings, written from the callers. The values live in a JSON file
// under the local application data folder, read on first use and rewritten on each change.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        string GetValueOrDefault(string key, string defaultValue, string fileName = null);
        bool GetValueOrDefault(string key, bool defaultValue, string fileName = null);
        bool AddOrUpdateValue(string key, string value, string fileName = null);
        bool AddOrUpdateValue(string key, bool value, string fileName = null);
    }
}

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        static readonly Lazy<ISettings> Implementation = new Lazy<ISettings>(() => new SettingsImplementation(
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "Settings")));

        public static ISettings Current => Implementation.Value;
    }

    /// <summary>One JSON file of values per file name ("settings" when none is given).</summary>
    public class SettingsImplementation : ISettings
    {
        readonly string _folder;
        readonly Dictionary<string, Dictionary<string, string>> _files = new Dictionary<string, Dictionary<string, string>>();

        public SettingsImplementation(string folder)
        {
            _folder = folder;
        }

        public string GetValueOrDefault(string key, string defaultValue, string fileName = null)
        {
            lock (_files)
            {
                string value;
                return Values(fileName).TryGetValue(key, out value) ? value : defaultValue;
            }
        }

        public bool GetValueOrDefault(string key, bool defaultValue, string fileName = null)
        {
            bool value;
            // Booleans are kept as the text "True" or "False" and parsed back. The real plugin on
            // Android stores them as typed SharedPreferences booleans.
            return bool.TryParse(GetValueOrDefault(key, (string)null, fileName), out value) ? value : defaultValue;
        }

        public bool AddOrUpdateValue(string key, string value, string fileName = null)
        {
            lock (_files)
            {
                var values = Values(fileName);
                values[key] = value;
                Directory.CreateDirectory(_folder);
                // Every change rewrites the file's whole JSON at once. The real plugin on Android
                // writes through SharedPreferences instead.
                File.WriteAllText(FilePath(fileName), JsonConvert.SerializeObject(values));
                return true;
            }
        }

        public bool AddOrUpdateValue(string key, bool value, string fileName = null)
        {
            return AddOrUpdateValue(key, value.ToString(), fileName);
        }

        Dictionary<string, string> Values(string fileName)
        {
            Dictionary<string, string> values;
            if (!_files.TryGetValue(fileName ?? string.Empty, out values))
            {
                var path = FilePath(fileName);
                values = File.Exists(path)
                    ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path))
                    : new Dictionary<string, string>();
                _files[fileName ?? string.Empty] = values;
            }
            return values;
        }

        string FilePath(string fileName)
        {
            return Path.Combine(_folder, (fileName ?? "settings") + ".json");
        }
    }
}
