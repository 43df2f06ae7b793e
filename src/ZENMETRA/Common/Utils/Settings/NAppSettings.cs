/*
 * Reads values from the application configuration's appSettings and returns the caller's default
 * when the stored value is not assigned.
 */
using System;
using System.Configuration;
using ZENMETRA.Common.Utils.Extensions;

namespace ZENMETRA.Common.Utils.Settings
{
    internal class NAppSettings
    {
        public static string ReadSetting(string key, string defaultValue = "")
        {
            var result = ConfigurationManager.AppSettings.Get(key);

            if (result.NotAssigned())
            {
                result = defaultValue;
            }

            return result;
        }

        public static T ReadSetting<T>(string key, T defaultValue = default(T))
        {
            var result = ConfigurationManager.AppSettings.Get(key);

            if (!result.Assigned())
            {
                return defaultValue;
            }

            // Convert.ChangeType uses the current culture, e.g. "42" with T as int gives 42; enum
            // and nullable targets throw InvalidCastException.
            return (T)Convert.ChangeType(result, typeof(T));
        }
    }
}
