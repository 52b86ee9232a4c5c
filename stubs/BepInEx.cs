// Stand-in for the BepInEx plugin loader, which cannot be had here: the plugin attribute, the
// plugin base class with its logger and config file, and the config file itself, with only the
// members the plugin and the example call.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        /// <summary>
        /// Version is dropped here, unlike BepInEx, whose attribute keeps it as a parsed version.
        /// </summary>
        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID;
            this.Name = Name;
        }

        public string GUID { get; }

        public string Name { get; }
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        protected BaseUnityPlugin()
        {
            BepInPlugin info = GetType().GetCustomAttribute<BepInPlugin>();
            Logger = new ManualLogSource(info.Name);
            Config = new ConfigFile(Path.Combine(Paths.ConfigPath, info.GUID + ".cfg"));
        }

        protected ManualLogSource Logger { get; }

        public ConfigFile Config { get; }
    }

    public static class Paths
    {
        public static string ConfigPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "BepInEx", "config");
    }
}

namespace BepInEx.Configuration
{
    /// <summary>A file of [section] headers and "key = value" lines.</summary>
    public class ConfigFile
    {
        private readonly List<(string section, string key, string value)> entries = new List<(string section, string key, string value)>();

        public ConfigFile(string configPath)
        {
            ConfigFilePath = configPath;
            if (!File.Exists(configPath))
                return;
            string section = "";
            foreach (string line in File.ReadAllLines(configPath).Select(l => l.Trim()))
            {
                if (line.StartsWith("[") && line.EndsWith("]"))
                    section = line.Substring(1, line.Length - 2);
                else if (line.Contains("="))
                    entries.Add((section, line.Substring(0, line.IndexOf('=')).Trim(), line.Substring(line.IndexOf('=') + 1).Trim()));
            }
        }

        public string ConfigFilePath { get; }

        public bool SaveOnConfigSet { get; set; } = true;

        /// <summary>A value already in the file wins over the default.</summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue)
        {
            int index = entries.FindIndex(e => e.section == section && e.key == key);
            T value = index < 0 ? defaultValue : (T)Convert.ChangeType(entries[index].value, typeof(T), CultureInfo.InvariantCulture);
            if (index < 0)
                entries.Add((section, key, Convert.ToString(value, CultureInfo.InvariantCulture)));
            if (SaveOnConfigSet)
                Save();
            return new ConfigEntry<T>(value);
        }

        public void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(ConfigFilePath));
            IEnumerable<string> lines = entries.GroupBy(e => e.section)
                .SelectMany(g => new[] { "[" + g.Key + "]" }.Concat(g.Select(e => e.key + " = " + e.value)).Append(""));
            File.WriteAllLines(ConfigFilePath, lines);
        }
    }

    public class ConfigEntry<T>
    {
        internal ConfigEntry(T value)
        {
            Value = value;
        }

        /// <summary>
        /// Value is read-only here. In BepInEx, setting Value raises SettingChanged and, with
        /// SaveOnConfigSet, saves the file.
        /// </summary>
        public T Value { get; }
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        private readonly string sourceName;

        public ManualLogSource(string sourceName)
        {
            this.sourceName = sourceName;
        }

        public void LogWarning(object data)
        {
            Console.WriteLine("[Warning:" + sourceName + "] " + data);
        }

        public void LogError(object data)
        {
            Console.WriteLine("[Error  :" + sourceName + "] " + data);
        }
    }
}
