/*
 * Stores a settings object in an XML file shaped like an appSettings section, with one add element
 * per key and value. Serialize flattens the object through GetValues into text pairs and writes
 * them. Deserialize reads the pairs back as strings and hands them to SetValues, which converts
 * each one to its property type on a fresh instance of the type given to the constructor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using ZENMETRA.Common.Types.Settings;
using ZENMETRA.Common.Utils.Extensions;

namespace ZENMETRA.Common.Utils.Settings
{
    internal class NAppConfigSettingSerializer : NSettingsSerializer
    {
        private String _fileName;

        public NAppConfigSettingSerializer(Type type, String fileName)
            : base(type)
        {
            _fileName = fileName;
        }

        public override void Serialize(NSettingsBase settings)
        {
            var settingVals = GetValues(settings);
            var appConfig = new AppConfig();

            foreach (var item in settingVals)
            {
                // GetValue supplies an empty string or a zeroed struct where the property is null.
                // Other null values are written without a value and read back as null.
                appConfig.Items.Add(new AppConfigItem { Key = item.Key, Value = item.Value.Assigned() ? item.Value.ToString() : null });
            }

            // Path.GetDirectoryName gives an empty string for a bare file name, which
            // Directory.CreateDirectory rejects, so the file name needs a directory part.
            if (!Directory.Exists(Path.GetDirectoryName(_fileName)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(_fileName));
            }

            using (var writer = XmlWriter.Create(_fileName))
            {
                var xmlSerializer = new XmlSerializer(typeof(AppConfig));
                // The empty namespace mapping stops XmlSerializer from adding its default xsi and
                // xsd declarations to the root element.
                var ns = new XmlSerializerNamespaces(new[] { XmlQualifiedName.Empty });

                xmlSerializer.Serialize(writer, appConfig, ns);
                writer.Flush();
                writer.Close();
            }
        }

        public override NSettingsBase Deserialize()
        {
            AppConfig appConfig = null;

            using (var reader = XmlReader.Create(_fileName))
            {
                var serializer = new XmlSerializer(typeof(AppConfig));
                appConfig = (AppConfig)serializer.Deserialize(reader);
            }

            // The settings type needs a public parameterless constructor for
            // Activator.CreateInstance.
            var settingInstance = (NSettingsBase)Activator.CreateInstance(_settingType);
            var settingVals = new List<KeyValuePair<String, object>>();

            foreach (var item in appConfig.Items)
            {
                // Values stay strings here; pairs sharing a key are applied in file order, so the
                // last one wins.
                settingVals.Add(new KeyValuePair<String, object>(item.Key, item.Value));
            }

            SetValues(settingInstance, settingVals);

            return settingInstance;
        }

        [XmlRoot("appSettings")]
        public class AppConfig
        {
            public AppConfig()
            {
                Items = new List<AppConfigItem>();
            }

            [XmlElement("add")]
            public List<AppConfigItem> Items { get; set; }
        }

        public class AppConfigItem
        {
            [XmlAttribute("key")]
            public string Key { get; set; }

            [XmlAttribute("value")]
            public string Value { get; set; }
        }
    }
}
