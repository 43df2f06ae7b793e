/*
 * Helpers for the executable's appSettings and for the values read from them. Lookups return empty
 * strings rather than null, so callers test with IsNullOrEmpty. DefinePaths fills missing launch
 * paths from the ones that are given. ParseBool and ParseInt overwrite a caller's default only
 * when the text parses.
 */
using Teltevex.Web.Client.Registration.Entity;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;

namespace Teltevex.Web.Client.Registration.Helpers
{
    public static class ConfigHelper
    {
        /// <summary>
        /// UpdateAppSettings
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public static void UpdateAppSettings(string key, string value)
        {
            var configFile = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

            // Only keys already in appSettings are replaced; a key that is absent is not added,
            // yet the file is still saved. The check reads the runtime ConfigurationManager view,
            // while the edits go to the opened file object.
            if (ConfigurationManager.AppSettings.AllKeys.Contains(key))
            {
                configFile.AppSettings.Settings.Remove(key);
                configFile.AppSettings.Settings.Add(key, value);
            }
            configFile.AppSettings.SectionInformation.ForceSave = true;
            configFile.Save(ConfigurationSaveMode.Modified);
            // Without this refresh, later ConfigurationManager.AppSettings reads in this process
            // would still return the old cached values.
            ConfigurationManager.RefreshSection("appSettings");
        }

        /// <summary>
        /// GetConfigValue
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static string GetConfigValue(string name)
        {
            try
            {
                // GetValues returns null for a missing key. If a key holds several values, only
                // the first is used. Any exception also produces an empty string.
                var configurationValues = ConfigurationManager.AppSettings.GetValues(name);
                if (configurationValues != null && configurationValues.Length > 0)
                {
                    return configurationValues[0];
                }
            }
            catch (Exception)
            {
                return string.Empty;
            }
            return string.Empty;
        }

        /// <summary>
        /// DefinePaths
        /// </summary>
        /// <param name="startDir"></param>
        /// <param name="fileName"></param>
        /// <param name="homePage"></param>
        /// <returns></returns>
        public static bool DefinePaths(ref string startDir, ref string fileName, ref string homePage)
        {
            DirectoryInfo dirInfo = null;
            FileInfo fInfo = null;

            if (!string.IsNullOrEmpty(startDir))
            {
                dirInfo = new DirectoryInfo(startDir);
            }

            if (!string.IsNullOrEmpty(fileName))
            {
                fInfo = new FileInfo(fileName);
            }

            // Returns false only when both startDir and fileName are empty; a homePage alone is
            // not enough. The Info objects only mark which inputs are present, and nothing checks
            // that the paths exist.
            if (dirInfo == null && fInfo == null)
            {
                return false;
            }

            // Example: startDir "C:\App" with the others empty gives fileName "C:\App" plus the
            // fixed executable name, and homePage "C:\App\web\index.html".
            if (dirInfo != null)
            {
                if (string.IsNullOrEmpty(fileName))
                {
                    fileName = Path.Combine(startDir, "LENGINE3.exe");
                }

                if (string.IsNullOrEmpty(homePage))
                {
                    homePage = Path.Combine(startDir, "web", "index.html");
                }
            }

            // Example: fileName "C:\App\run.exe" alone gives startDir "C:\App" and homePage
            // "C:\App\web\index.html". If both inputs are given, homePage was already set above
            // and this block leaves it alone.
            if (fInfo != null)
            {
                if (string.IsNullOrEmpty(startDir))
                {
                    startDir = fInfo.DirectoryName;
                }

                if (string.IsNullOrEmpty(homePage))
                {
                    homePage = Path.Combine(startDir, "web", "index.html");
                }
            }

            return true;
        }

        /// <summary>
        /// ParseBool
        /// </summary>
        /// <param name="value"></param>
        /// <param name="result"></param>
        public static void ParseBool(string value, ref bool result)
        {
            // An empty or unparsable value leaves result untouched, so whatever the caller set
            // beforehand acts as the default. For example, "yes" keeps the old value, while
            // "False" sets false.
            if (!string.IsNullOrEmpty(value))
            {
                bool parsed;
                if (bool.TryParse(value, out parsed))
                    result = parsed;
            }
        }


        /// <summary>
        /// ParseInt
        /// </summary>
        /// <param name="value"></param>
        /// <param name="result"></param>
        public static void ParseInt(string value, ref int result)
        {
            // Text outside the Int32 range or not numeric fails TryParse and keeps the caller's
            // default.
            if (!string.IsNullOrEmpty(value))
            {
                int parsed;
                if (int.TryParse(value, out parsed))
                    result = parsed;
            }
        }

        /// <summary>
        /// Get WingsApps
        /// </summary>
        /// <returns></returns>
        public static List<WingsAppProfile> GetWingsApps()
        {
            // Returns whatever the handler registered for "WingsProfiles" built. The "as" cast
            // gives null when the section is absent or yields another type.
            return ConfigurationManager.GetSection("WingsProfiles") as List<WingsAppProfile>;
        }
    }
}
