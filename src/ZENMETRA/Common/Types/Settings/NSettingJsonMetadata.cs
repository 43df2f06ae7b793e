using System;

namespace ZENMETRA.Common.Types.Settings
{
    /// <summary>
    /// Pairs a property's value with its setting attribute and property type.
    /// </summary>
    internal sealed class NSettingJsonMetadata
    {
        public object Value { get; set; }
        public NSettingAttribute SettingAttribute { get; set; }
        public Type PropertyType { get; set; }

        public NSettingJsonMetadata()
        {
        }
    }
}
