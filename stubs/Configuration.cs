// Stand-in for the platform's configuration and path helpers: configuration sections, the
// section lookup, typed service settings, and the data and Config directories, which both come
// from SKYLINE_DATA_DIR (default: .data under the current directory).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using NationalInstruments.Skyline.SkylineMessageLibrary.ConfigurationMessages;

namespace NationalInstruments.Skyline.SkylineMessageLibrary.ConfigurationMessages
{
    /// <summary>
    /// One named section of a service's configuration.
    /// </summary>
    public class SectionKeyValues
    {
        public SectionKeyValues(string name, Dictionary<string, string> keyValues)
        {
            Name = name;
            KeyValues = keyValues;
        }

        public string Name { get; }

        public Dictionary<string, string> KeyValues { get; }
    }
}

namespace NationalInstruments.Skyline.SkylineUtilities
{
    public static class ConfigurationManagerService
    {
        /// <summary>
        /// Returns the settings of the named section, or null when there is no such section.
        /// </summary>
        public static Dictionary<string, string> GetSection(List<SectionKeyValues> sections, string name)
        {
            return sections?.FirstOrDefault(section => section.Name == name)?.KeyValues;
        }
    }
}

namespace NationalInstruments.Skyline.Shared.Service
{
    /// <summary>
    /// Typed access to a section's settings.
    /// </summary>
    public class ServiceSettings
    {
        private readonly Dictionary<string, string> _settings;

        public ServiceSettings(Dictionary<string, string> settings)
        {
            _settings = settings ?? new Dictionary<string, string>();
        }

        public T GetSettingOrDefault<T>(string key, T defaultValue)
        {
            return _settings.TryGetValue(key, out var value) && value != null
                ? (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture)
                : defaultValue;
        }
    }

    public static class SkylinePathConstants
    {
        public static string ApplicationDataDirectory =>
            Path.GetFullPath(Environment.GetEnvironmentVariable("SKYLINE_DATA_DIR") ?? ".data");

        public static string ConfigurationDirectory => Path.Combine(ApplicationDataDirectory, "Config");
    }
}
