// Stand-in for Xam.Plugins.Settings: the values are kept in a file under the user's data folder
// (~/.local/share/Plugin.Settings/settings.json, or under $XDG_DATA_HOME), so they persist between runs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings.Abstractions
{
    /// <summary>
    /// Only bool and string overloads, without the optional file name argument; the library's
    /// ISettings also takes int, long, double, decimal, float, DateTime and Guid, and has Remove,
    /// Clear and Contains.
    /// </summary>
    public interface ISettings
    {
        bool GetValueOrDefault(string key, bool defaultValue);
        string GetValueOrDefault(string key, string defaultValue);
        bool AddOrUpdateValue(string key, bool value);
        bool AddOrUpdateValue(string key, string value);
    }
}

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        public static ISettings Current { get; } = new ArquivoSettings();

        class ArquivoSettings : ISettings
        {
            static string Arquivo => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "Plugin.Settings", "settings.json");

            static Dictionary<string, string> Ler() =>
                File.Exists(Arquivo) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(Arquivo)) : new Dictionary<string, string>();

            public bool GetValueOrDefault(string key, bool defaultValue) => Ler().TryGetValue(key, out var valor) ? bool.Parse(valor) : defaultValue;

            public string GetValueOrDefault(string key, string defaultValue) => Ler().TryGetValue(key, out var valor) ? valor : defaultValue;

            public bool AddOrUpdateValue(string key, bool value) => AddOrUpdateValue(key, value.ToString());

            public bool AddOrUpdateValue(string key, string value)
            {
                var valores = Ler();
                valores[key] = value;
                Directory.CreateDirectory(Path.GetDirectoryName(Arquivo));
                File.WriteAllText(Arquivo, JsonSerializer.Serialize(valores));
                return true;
            }
        }
    }
}
