/*
 * Base class for settings persistence that turns a settings object into a flat list of name and
 * value pairs and back, guided by property metadata fetched in the constructor. GetValues reads
 * each described property and expands any property whose type derives from NSettingsBase into that
 * type's own properties at the same level. SetValues reverses this by finding each key on the
 * object itself or on one of those nested types. GetValue and SetValue normalize values: nulls
 * become type defaults, nullable types are unwrapped and DateTime travels as day-first text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ZENMETRA.Common.Types;
using ZENMETRA.Common.Types.Settings;
using ZENMETRA.Common.Utils.Extensions;

namespace ZENMETRA.Common.Utils.Settings
{
    internal abstract class NSettingsSerializer
    {
        private NSettingsMetadata _metadata;
        protected Type _settingType;

        public NSettingsSerializer(Type settingType)
        {
            _metadata = NSettingsMetadata.GetSettingMetadata(settingType);
            _settingType = settingType;
        }

        protected List<KeyValuePair<string, object>> GetValues(NSettingsBase settingsObj)
        {
            var list = new List<KeyValuePair<string, object>>();

            foreach (var meta in _metadata.Properties.Values)
            {
                // IsSubclassOf excludes NSettingsBase itself, so only properties typed as a
                // derived settings class are expanded.
                if (meta.PropertyInfo.PropertyType.IsSubclassOf(typeof(NSettingsBase)))
                {
                    var subPropertyList = new List<KeyValuePair<string, object>>();
                    var subMetadata = NSettingsMetadata.GetSettingMetadata(meta.PropertyInfo.PropertyType);
                    var value = GetValue(settingsObj, meta.PropertyInfo) as NSettingsBase;

                    if (value != null)
                    {
                        foreach (var subMeta in subMetadata.Properties.Values)
                        {
                            // Nested values are keyed by their own SerializeName with no prefix
                            // from the parent, and the parent property gets no entry of its own; a
                            // null nested object adds nothing.
                            subPropertyList.Add(new KeyValuePair<string, object>(subMeta.SerializeName, GetValue(value, subMeta.PropertyInfo)));
                        }

                        list.AddRange(subPropertyList);
                    }
                }
                else
                {
                    list.Add(new KeyValuePair<string, object>(meta.SerializeName, GetValue(settingsObj, meta.PropertyInfo)));
                }
            }

            return list;
        }

        protected List<KeyValuePair<string, object>> GetAttributes(NSettingsBase settingsObj)
        {
            var list = new List<KeyValuePair<string, object>>();

            foreach (var meta in _metadata.Properties.Values)
            {
                // Only the first NSettingAttribute, inherited ones included, is checked, and its
                // Serialize flag decides inclusion; unlike GetValues, entries are keyed by
                // meta.Name.
                var attributes = meta.PropertyInfo.GetCustomAttributes(typeof(NSettingAttribute), true);

                if (attributes.Length == 0)
                {
                    continue;
                }

                if (((NSettingAttribute)attributes[0]).Serialize)
                {
                    var attribute = (NSettingAttribute)attributes[0];

                    list.Add(new KeyValuePair<string, object>(meta.Name, attribute));
                }
            }

            return list;
        }

        protected Dictionary<string, object> GetJsonMetadata(NSettingsBase settingsObj)
        {
            var dict = new Dictionary<string, object>();

            foreach (var meta in _metadata.Properties.Values)
            {
                var attributes = meta.PropertyInfo.GetCustomAttributes(typeof(NSettingAttribute), true);

                if (attributes.Length == 0)
                {
                    continue;
                }

                if (((NSettingAttribute)attributes[0]).Serialize)
                {
                    var attribute = (NSettingAttribute)attributes[0];

                    // Dictionary.Add throws ArgumentException if two properties share a Name;
                    // Value goes through GetValue, so nulls and dates are normalized as in
                    // GetValues.
                    dict.Add(meta.Name, new NSettingJsonMetadata
                    {
                        Value = GetValue(settingsObj, meta.PropertyInfo),
                        SettingAttribute = attribute,
                        PropertyType = meta.PropertyInfo.PropertyType
                    });
                }
            }

            return dict;
        }

        protected void SetValues(NSettingsBase settings, List<KeyValuePair<string, object>> values)
        {
            // The query is lazy, so each Any and foreach below evaluates it again to find the
            // properties that GetValues expands.
            var subPropertyInfos = _metadata.Properties.Where(t => t.Value.PropertyInfo.PropertyType.IsSubclassOf(typeof(NSettingsBase))).Select(t => t.Value);

            foreach (var pair in values)
            {
                NSettingPropertyMetadata meta = null;
                // On a miss TryGetValue leaves meta null, which sends the pair on to the
                // nested-type search.
                _metadata.Properties.TryGetValue(pair.Key, out meta);

                if (meta.Assigned())
                {
                    SetValue(settings, meta.PropertyInfo, pair.Value);
                }
                else if (subPropertyInfos.Any())
                {
                    foreach (var subPropInfo in subPropertyInfos.Select(t => t))
                    {
                        // Every nested type that contains the key receives the value, not just the
                        // first one; a key that matches nothing is ignored.
                        var subMeta = NSettingsMetadata.GetSettingMetadata(subPropInfo.PropertyInfo.PropertyType);
                        subMeta.Properties.TryGetValue(pair.Key, out meta);

                        if (meta.Assigned())
                        {
                            var value = GetValue(settings, subPropInfo.PropertyInfo) as NSettingsBase;

                            if (value == null)
                            {
                                // A null nested object is replaced by a new instance of the exact
                                // property type, which needs a parameterless constructor.
                                var derived = Activator.CreateInstance(subPropInfo.PropertyInfo.PropertyType) as NSettingsBase;

                                SetValue(derived, meta.PropertyInfo, pair.Value);
                                SetValue(settings, subPropInfo.PropertyInfo, derived);
                            }
                            else
                            {
                                SetValue(value, meta.PropertyInfo, pair.Value);
                                SetValue(settings, subPropInfo.PropertyInfo, value);
                            }
                        }
                    }
                }
            }
        }

        private object GetValue(NSettingsBase setting, PropertyInfo pInfo)
        {
            var propertyType = pInfo.PropertyType;

            // Nullable<T> is reduced to T, so a null value becomes T's default, e.g. a null int?
            // yields 0.
            if (propertyType.IsValueType && propertyType.IsGenericType && propertyType.GetGenericTypeDefinition() == typeof(Nullable<>))
            {
                propertyType = propertyType.GetGenericArguments()[0];
            }

            var value = pInfo.GetValue(setting, null);

            if (value.NotAssigned())
            {
                value = GetDefault(propertyType);
            }

            if (Type.GetTypeCode(propertyType) == TypeCode.DateTime)
            {
                // The format has no fractional seconds, so milliseconds are lost on a round trip;
                // a null DateTime? is written as DateTime.MinValue in this format.
                value = ((DateTime)value).ToString("dd.MM.yyyy HH:mm:ss");
            }

            return value;
        }

        private void SetValue(NSettingsBase setting, PropertyInfo pInfo, object value)
        {
            var type = GetPropertyType(pInfo.PropertyType);

            if (value.NotAssigned())
            {
                // An unassigned input stores the default of the unwrapped type, so a nullable int
                // property gets 0 instead of null and a string property gets an empty string.
                value = GetDefault(type);
            }
            else if (Type.GetTypeCode(type) == TypeCode.DateTime)
            {
                // The day-first patterns let Convert.ToDateTime read the text written by GetValue
                // with the day before the month.
                var dtInfo = new System.Globalization.DateTimeFormatInfo();

                dtInfo.ShortDatePattern = "dd.MM.yyyy";
                dtInfo.LongDatePattern = "dd.MM.yyyy HH:mm:ss";

                value = Convert.ToDateTime(value, dtInfo);
            }
            else if (type.IsEnum)
            {
                // Enum.Parse accepts a member name or a numeric string, is case-sensitive, and
                // throws ArgumentException for an unknown name.
                value = Enum.Parse(type, value.ToString());
            }
            else
            {
                // ChangeType parses with the current culture, so numeric text with decimals must
                // match the culture it was written under.
                value = Convert.ChangeType(value, type);
            }

            pInfo.SetValue(setting, value, null);
        }

        private Type GetPropertyType(Type type)
        {
            if (type.IsPrimitive)
            {
                return type;
            }

            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>))
            {
                return type.GetGenericArguments()[0];
            }

            return type;
        }

        private static object GetDefault(Type type)
        {
            if (type.IsValueType)
            {
                // Value types, enums included, get their zeroed value such as 0 or false; strings
                // get an empty string and other reference types get null.
                return Activator.CreateInstance(type);
            }

            if (Type.GetTypeCode(type) == TypeCode.String)
            {
                return string.Empty;
            }

            return null;
        }

        /// <summary>
        /// Subclasses decide where the pairs are stored; NAppConfigSettingSerializer writes them to
        /// an XML file.
        /// </summary>
        public abstract void Serialize(NSettingsBase settings);
        public abstract NSettingsBase Deserialize();
    }
}
