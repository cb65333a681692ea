using Newtonsoft.Json.Linq;
using System;
using System.IO;

namespace Core
{
    /// <summary>
    /// The program's settings, a JSON file in the config folder beside the program; a value never
    /// set reads as its default.
    /// </summary>
    public static class Settings
    {
        internal static readonly string ConfigPath = Path.Combine(AppContext.BaseDirectory, "config");
        private static readonly string settingsFile = Path.Combine(ConfigPath, "settings.json");

        /// <summary>
        /// How many byte ranges of one file are fetched at once.
        /// </summary>
        public static int GetDownloadThread()
        {
            return (int?)Read()["downloadThread"] ?? 4;
        }

        public static void SetDownloadThread(int downloadThread)
        {
            Write("downloadThread", downloadThread);
        }

        public static bool IsLiftingOfRegion()
        {
            return (bool?)Read()["liftingOfRegion"] ?? false;
        }

        public static void SetLiftingOfRegion(bool isLiftingOfRegion)
        {
            Write("liftingOfRegion", isLiftingOfRegion);
        }

        private static JObject Read()
        {
            return File.Exists(settingsFile) ? JObject.Parse(File.ReadAllText(settingsFile)) : new JObject();
        }

        private static void Write(string name, JToken value)
        {
            JObject settings = Read();
            settings[name] = value;
            Directory.CreateDirectory(ConfigPath);
            File.WriteAllText(settingsFile, settings.ToString());
        }
    }
}
