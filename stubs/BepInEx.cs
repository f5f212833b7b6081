// Stand-in for BepInEx, the mod loader, which NuGet does not serve: the plug-in attribute, the
// plug-in base class, the config folder, the log source and the config file, each doing its plain
// work. Written from the plug-in's calls, not the loader's code.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BepInPlugin : Attribute
    {
        public BepInPlugin(string guid, string name, string version) { GUID = guid; Name = name; Version = version; }
        public string GUID { get; }
        public string Name { get; }
        public string Version { get; }
    }

    /// <summary>
    /// Logger and Config are made from the plug-in's own BepInPlugin attribute, as the loader does.
    /// </summary>
    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        protected BaseUnityPlugin()
        {
            var info = GetType().GetCustomAttribute<BepInPlugin>()!;
            Logger = new ManualLogSource(info.Name);
            Config = new ConfigFile(Path.Combine(Paths.ConfigPath, info.GUID + ".cfg"));
        }

        protected ManualLogSource Logger { get; }
        public ConfigFile Config { get; }
    }

    public static class Paths
    {
        /// <summary>
        /// BepInEx/config under the working folder, unless the host sets another; its parent is the
        /// BepInEx folder that holds LogOutput.log.
        /// </summary>
        public static string ConfigPath { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), "BepInEx", "config");
    }
}

namespace BepInEx.Logging
{
    /// <summary>
    /// Writes each line with its level and source to stderr and to LogOutput.log, which the first
    /// line of the process starts anew.
    /// </summary>
    public sealed class ManualLogSource
    {
        private static bool s_started;

        public ManualLogSource(string sourceName) => SourceName = sourceName;
        public string SourceName { get; }

        public void LogInfo(object data) => Log("Info", data);
        public void LogWarning(object data) => Log("Warning", data);
        public void LogError(object data) => Log("Error", data);
        public void LogDebug(object data) => Log("Debug", data);

        private void Log(string level, object data)
        {
            var line = $"[{level,-7}:{SourceName,10}] {data}";
            Console.Error.WriteLine(line);
            var folder = Path.GetDirectoryName(Paths.ConfigPath)!;
            Directory.CreateDirectory(folder);
            var path = Path.Combine(folder, "LogOutput.log");
            if (!s_started) File.WriteAllText(path, string.Empty);
            s_started = true;
            File.AppendAllText(path, line + Environment.NewLine);
        }
    }
}

namespace BepInEx.Configuration
{
    /// <summary>
    /// A value set in the file is read when its entry is bound; every bind writes the file again
    /// with all bound entries, so a user can edit it.
    /// </summary>
    public sealed class ConfigFile
    {
        private readonly string _path;
        private readonly Dictionary<(string Section, string Key), string> _fileValues = new();
        private readonly List<(string Section, string Key, string Description, object? Default, Func<object?> Value)> _entries = new();

        public ConfigFile(string path)
        {
            _path = path;
            if (!File.Exists(path)) return;
            var section = string.Empty;
            foreach (var line in File.ReadAllLines(path).Select(x => x.Trim()))
            {
                if (line.StartsWith('[') && line.EndsWith(']')) section = line[1..^1].Trim();
                else if (!line.StartsWith('#') && line.IndexOf('=') is > 0 and var split)
                    _fileValues[(section, line[..split].Trim())] = line[(split + 1)..].Trim();
            }
        }

        /// <summary>
        /// A value in the file that does not convert to T leaves the default.
        /// </summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            var entry = new ConfigEntry<T> { Value = defaultValue };
            if (_fileValues.TryGetValue((section, key), out var text))
            {
                try { entry.Value = (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(text)!; }
                catch (Exception exception) when (exception is FormatException or NotSupportedException or ArgumentException) { }
            }
            _entries.RemoveAll(x => x.Section == section && x.Key == key);
            _entries.Add((section, key, description, defaultValue, () => entry.Value));
            Save();
            return entry;
        }

        private void Save()
        {
            var text = new StringBuilder();
            foreach (var group in _entries.GroupBy(x => x.Section))
            {
                text.Append('[').Append(group.Key).Append("]\n\n");
                foreach (var entry in group)
                    text.Append($"## {entry.Description}\n# Default value: {Format(entry.Default)}\n{entry.Key} = {Format(entry.Value())}\n\n");
            }
            Directory.CreateDirectory(Path.GetDirectoryName(_path)!);
            File.WriteAllText(_path, text.ToString());
        }

        private static string Format(object? value) =>
            value is bool flag ? (flag ? "true" : "false") : Convert.ToString(value, CultureInfo.InvariantCulture) ?? string.Empty;
    }

    public sealed class ConfigEntry<T>
    {
        public T Value { get; set; } = default!;
    }
}
