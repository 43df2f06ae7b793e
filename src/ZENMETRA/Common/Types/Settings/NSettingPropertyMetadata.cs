using System;
using System.Reflection;

namespace ZENMETRA.Common.Types.Settings
{
    /// <summary>
    /// Describes one saved property: its name, type, save key and reflection handle.
    /// </summary>
    internal sealed class NSettingPropertyMetadata
    {
        public string Name { get; set; }
        public System.Type Type { get; set; }
        public string SerializeName { get; set; }
        public System.Reflection.PropertyInfo PropertyInfo { get; set; }

        public NSettingPropertyMetadata()
        {
        }
    }
}
