/*
 * Defines the settings model. Base classes fill in default trace and connection settings in their
 * constructors. A set of single-value property attributes only store metadata. A type converter
 * turns each property's NSettingAttribute into standard ComponentModel attributes for display.
 * NSettingsUpdatable<T> reflects over the public instance properties of T to copy values from
 * another settings object and to build a text signature used to detect changes. The attribute
 * classes do no work of their own: the converter reads only NSettingAttribute, and settings
 * objects are compared by their signature text rather than by object equality.
 */
using ZENMETRA.Common.Types.Trace;
using ZENMETRA.Common.Utils.Extensions;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace ZENMETRA.Common.Types.Settings
{
    /// <summary>
    /// Configuration Base class
    /// </summary>
    [DataContract(Name = "NSettingsBase", Namespace = "http://www.zenmetra-framework.example/ZENMETRA/")]
    internal abstract class NSettingsBase
    {
        /// <summary>
        /// Trace settings
        /// </summary>
        [DataMember]
        [NSetting(NSettingType.Default, Category = "İzleme", Description = "Uygulama İzleme Ayarları", DisplayName = "İzleme Ayarları", SerializeName = "TraceSettings")]
        public virtual NTraceSettings TraceSettings { get; set; }

        /// <summary>
        /// NSettingsBase
        /// </summary>
        public NSettingsBase()
        {
            // Every settings object starts with all trace outputs off and the level at Error.
            // Because TraceSettings is virtual, a derived class that overrides it has its own
            // setter run here, before the derived constructor body executes.
            TraceSettings = new NTraceSettings
            {
                EnableConsoleLog = false,
                EnableEventLog = false,
                EnableFileLog = false,
                TraceLevel = NTraceLevel.Error

            };
        }
    }

    /// <summary>
    /// Configuration Base class for database settings
    /// </summary>
    [DataContract(Name = "NSettingsDbBase", Namespace = "http://www.zenmetra-framework.example/ZENMETRA/")]
    internal abstract class NSettingsDbBase : NSettingsBase
    {
        /// <summary>
        /// Database connection settings
        /// </summary>
        [DataMember]
        [NSetting(NSettingType.ConnectionString, Category = "Veritabanı", Description = "Veritabanı bağlantı bilgisi", DisplayName = "Bağlantı adresi")]
        public virtual string ConnectionString { get; set; }

        /// <summary>
        /// NSettingsDbBase
        /// </summary>
        public NSettingsDbBase() : base()
        {
            // Starts as an empty string rather than null, so the property is never null right
            // after construction; a derived class may replace it after base() returns.
            ConnectionString = string.Empty;
        }
    }

    /// <summary>
    /// Settings Validation
    /// </summary>
    [Serializable]
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    [DataContract(Name = "NSettingsValidation", Namespace = "http://www.zenmetra-framework.example/ZENMETRA/")]
    internal class NSettingsValidationAttribute : Attribute
    {
        /// <summary>
        /// Validation script
        /// </summary>
        [DataMember]
        public string Script { get; set; }

        /// <summary>
        /// NSettingsValidationAttribute
        /// </summary>
        public NSettingsValidationAttribute() : this(string.Empty)
        {
        }

        /// <summary>
        /// NSettingsValidationAttribute
        /// </summary>
        /// <param name="script"></param>
        public NSettingsValidationAttribute(string script)
        {
            // The value is stored as given, with no parsing or checking; the parameterless
            // constructor passes string.Empty.
            Script = script;
        }
    }

    /// <summary>
    /// Create a custom form for settings
    /// </summary>
    [Serializable]
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    [DataContract(Name = "NSettingsCustomForm", Namespace = "http://www.zenmetra-framework.example/ZENMETRA/")]
    internal class NSettingsCustomFormAttribute : Attribute
    {
        /// <summary>
        /// Custom form Type's AssemblyQualifiedName
        /// </summary>
        [DataMember]
        public string AssemblyQualifiedName { get; set; }

        /// <summary>
        /// NSettingsCustomFormAttribute
        /// </summary>
        public NSettingsCustomFormAttribute()
            : this(string.Empty)
        {
        }

        /// <summary>
        /// NSettingsCustomFormAttribute
        /// </summary>
        /// <param name="assemblyQualifiedName">Type.AssemblyQualifiedName</param>
        public NSettingsCustomFormAttribute(string assemblyQualifiedName)
        {
            // Only the name is stored; no type is loaded or resolved here, so a wrong name goes
            // unnoticed until some other code tries to use it.
            AssemblyQualifiedName = assemblyQualifiedName;
        }
    }

    /// <summary>
    /// Settings min value
    /// </summary>
    [Serializable]
    [DataContract(Name = "NSettingsMinValue", Namespace = "http://www.zenmetra-framework.example/ZENMETRA/")]
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    internal class NSettingsMinValueAttribute : Attribute
    {
        /// <summary>
        /// Minimum value
        /// </summary>
        [DataMember]
        public double MinValue { get; set; }

        /// <summary>
        /// NSettingsMinValueAttribute
        /// </summary>
        public NSettingsMinValueAttribute()
            : base()
        {
        }

        /// <summary>
        /// NSettingsMinValueAttribute
        /// </summary>
        /// <param name="minValue">Minimum value</param>
        public NSettingsMinValueAttribute(double minValue)
        {
            // The parameterless constructor leaves MinValue at the double default of 0, so a bare
            // attribute means a minimum of 0.
            MinValue = minValue;
        }
    }

    /// <summary>
    /// Settings max value
    /// </summary>
    [Serializable]
    [DataContract(Name = "NSettingsMaxValue", Namespace = "http://www.zenmetra-framework.example/ZENMETRA/")]
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    internal class NSettingsMaxValueAttribute : Attribute
    {
        /// <summary>
        /// Maximum value
        /// </summary>
        [DataMember]
        public double MaxValue { get; set; }

        /// <summary>
        /// NSettingsMaxValueAttribute
        /// </summary>
        public NSettingsMaxValueAttribute()
            : base()
        {
        }

        /// <summary>
        /// NSettingsMaxValueAttribute
        /// </summary>
        /// <param name="maxValue">Maximum value</param>
        public NSettingsMaxValueAttribute(double maxValue)
        {
            // As with the minimum, the parameterless constructor leaves MaxValue at 0, which is an
            // actual limit rather than "no limit".
            MaxValue = maxValue;
        }
    }

    /// <summary>
    /// Settings default value
    /// </summary>
    [Serializable]
    [DataContract(Name = "NSettingsDefaultValue", Namespace = "http://www.zenmetra-framework.example/ZENMETRA/")]
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    internal class NSettingsDefaultValueAttribute : Attribute
    {
        /// <summary>
        /// Default value
        /// </summary>
        [DataMember]
        public string DefaultValue { get; set; }

        /// <summary>
        /// NSettingsDefaultValueAttribute
        /// </summary>
        public NSettingsDefaultValueAttribute() : base()
        {
        }

        /// <summary>
        /// NSettingsDefaultValueAttribute
        /// </summary>
        /// <param name="defaultValue">Default value</param>
        public NSettingsDefaultValueAttribute(string defaultValue)
        {
            // The parameterless constructor leaves DefaultValue null, unlike the description and
            // name attributes, which default to string.Empty.
            DefaultValue = defaultValue;
        }
    }

    /// <summary>
    /// Is setting required
    /// </summary>
    [Serializable]
    [DataContract(Name = "NSettingsRequired", Namespace = "http://www.zenmetra-framework.example/ZENMETRA/")]
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    internal class NSettingsRequiredAttribute : Attribute
    {
        /// <summary>
        /// Require value
        /// </summary>
        [DataMember]
        public bool Require { get; set; }

        /// <summary>
        /// NSettingsRequiredAttribute
        /// </summary>
        public NSettingsRequiredAttribute()
            : this(false)
        {
        }

        /// <summary>
        /// NSettingsRequiredAttribute
        /// </summary>
        /// <param name="require"></param>
        public NSettingsRequiredAttribute(bool require)
        {
            // Without an argument the setting counts as not required.
            Require = require;
        }
    }

    /// <summary>
    /// Is setting readonly
    /// </summary>
    [Serializable]
    [DataContract(Name = "NSettingsReadonly", Namespace = "http://www.zenmetra-framework.example/ZENMETRA/")]
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    internal class NSettingsReadonlyAttribute : Attribute
    {
        /// <summary>
        /// Readonly value
        /// </summary>
        [DataMember]
        public bool Readonly { get; set; }

        /// <summary>
        /// NSettingsReadonlyAttribute
        /// </summary>
        public NSettingsReadonlyAttribute()
            : this(false)
        {
        }

        /// <summary>
        /// NSettingsReadonlyAttribute
        /// </summary>
        /// <param name="isreadonly">Readonly value</param>
        public NSettingsReadonlyAttribute(bool isreadonly)
        {
            // Without an argument the setting counts as editable.
            Readonly = isreadonly;
        }
    }

    /// <summary>
    /// Is Setting is visible on the screen ?
    /// </summary>
    [Serializable]
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    [DataContract(Name = "NSettingsVisibility", Namespace = "http://www.zenmetra-framework.example/ZENMETRA/")]
    internal class NSettingsVisibilityAttribute : Attribute
    {
        /// <summary>
        /// Visibility value
        /// </summary>
        [DataMember]
        public bool Visible { get; set; }

        /// <summary>
        /// NSettingsVisibilityAttribute
        /// </summary>
        public NSettingsVisibilityAttribute()
            : this(true)
        {
        }

        /// <summary>
        /// NSettingsVisibilityAttribute
        /// </summary>
        /// <param name="visible">Visibility value</param>
        public NSettingsVisibilityAttribute(bool visible)
        {
            // This is the only boolean attribute here that defaults to true, so a bare visibility
            // attribute keeps the setting shown.
            Visible = visible;
        }
    }

    /// <summary>
    /// Setting description
    /// </summary>
    [Serializable]
    [DataContract(Name = "NSettingsDescription", Namespace = "http://www.zenmetra-framework.example/ZENMETRA/")]
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    internal class NSettingsDescriptionAttribute : Attribute
    {
        /// <summary>
        /// Description
        /// </summary>
        [DataMember]
        public string Description { get; set; }

        /// <summary>
        /// NSettingsDescriptionAttribute
        /// </summary>
        public NSettingsDescriptionAttribute()
            : this(string.Empty)
        {
        }

        /// <summary>
        /// NSettingsDescriptionAttribute
        /// </summary>
        /// <param name="description">Setting Description</param>
        public NSettingsDescriptionAttribute(string description)
        {
            // Description, display name and category attributes all fall back to string.Empty when
            // built without an argument.
            Description = description;
        }
    }

    /// <summary>
    /// Setting display name
    /// </summary>
    [Serializable]
    [DataContract(Name = "NSettingsDisplayName", Namespace = "http://www.zenmetra-framework.example/ZENMETRA/")]
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    internal class NSettingsDisplayNameAttribute : Attribute
    {
        /// <summary>
        /// DisplayName
        /// </summary>
        [DataMember]
        public string DisplayName { get; set; }

        /// <summary>
        /// NSettingsDisplayNameAttribute
        /// </summary>
        public NSettingsDisplayNameAttribute()
            : this(string.Empty)
        {
        }

        /// <summary>
        /// NSettingsDisplayNameAttribute
        /// </summary>
        /// <param name="displayName">DisplayName</param>
        public NSettingsDisplayNameAttribute(string displayName)
        {
            DisplayName = displayName;
        }
    }

    /// <summary>
    /// Setting's category
    /// </summary>
    [Serializable]
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    [DataContract(Name = "NSettingsCategory", Namespace = "http://www.zenmetra-framework.example/ZENMETRA/")]
    internal class NSettingsCategoryAttribute : Attribute
    {
        /// <summary>
        /// Category
        /// </summary>
        [DataMember]
        public string Category { get; set; }

        /// <summary>
        /// NSettingsCategoryAttribute
        /// </summary>
        public NSettingsCategoryAttribute()
            : this(string.Empty)
        {
        }

        /// <summary>
        /// NSettingsCategoryAttribute
        /// </summary>
        /// <param name="category">Category</param>
        public NSettingsCategoryAttribute(string category)
        {
            Category = category;
        }
    }

    /// <summary>
    /// AppSettings -> Converter
    /// </summary>
    internal class NSettingsObjectConverter : ExpandableObjectConverter
    {
        /// <summary>
        /// Convert settings to NSettingAttributes
        /// </summary>
        /// <param name="context">ITypeDescriptorContext</param>
        /// <param name="value">value</param>
        /// <param name="attributes">attributes</param>
        /// <returns>PropertyDescriptorCollection</returns>
        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            // The base ExpandableObjectConverter supplies the value's properties, already filtered
            // by the requested attributes; each one is rebuilt below.
            PropertyDescriptorCollection properties = base.GetProperties(context, value, attributes);
            List<PropertyDescriptor> propertyDescriptorList = new List<PropertyDescriptor>();

            foreach (PropertyDescriptor property in properties)
            {
                List<Attribute> propertyAttributes = new List<Attribute>();

                // Only the first NSettingAttribute on a property is read.
                NSettingAttribute settingsAttribute = property.Attributes.OfType<NSettingAttribute>().FirstOrDefault();
                // A property without NSettingAttribute is skipped and never added to the list, so
                // it is missing from the returned collection and from any expanded view built on
                // it.
                if (settingsAttribute.NotAssigned())
                    continue;

                // Each standard attribute is added only when the matching NSettingAttribute member
                // passes Assigned(), so unset members leave the property's existing metadata
                // alone.
                if (settingsAttribute.Category.Assigned())
                    propertyAttributes.Add(new CategoryAttribute(settingsAttribute.Category));

                if (settingsAttribute.DefaultValue.Assigned())
                    propertyAttributes.Add(new DefaultValueAttribute(settingsAttribute.DefaultValue));

                if (settingsAttribute.Description.Assigned())
                    propertyAttributes.Add(new DescriptionAttribute(settingsAttribute.Description));

                if (settingsAttribute.DisplayName.Assigned())
                    propertyAttributes.Add(new DisplayNameAttribute(settingsAttribute.DisplayName));

                // ReadOnlyAttribute and BrowsableAttribute are built from the Readonly and Visible
                // members, so they control whether the property can be edited and whether it is
                // listed.
                if (settingsAttribute.Readonly.Assigned())
                    propertyAttributes.Add(new ReadOnlyAttribute(settingsAttribute.Readonly));

                if (settingsAttribute.Visible.Assigned())
                    propertyAttributes.Add(new BrowsableAttribute(settingsAttribute.Visible));

                // CreateProperty makes a new descriptor from the existing one, so the property
                // keeps its original attributes and gains the mapped ones.
                propertyDescriptorList.Add(TypeDescriptor.CreateProperty(property.ComponentType, property, propertyAttributes.ToArray()));
            }
            // The result holds only the tagged properties, in the order the base converter
            // returned them.
            return new PropertyDescriptorCollection(propertyDescriptorList.ToArray());
        }
    }

    /// <summary>
    /// Settings Updater
    /// </summary>
    /// <typeparam name="T"></typeparam>
    [DataContract(Name = "NSettingsUpdatable", Namespace = "http://www.zenmetra-framework.example/ZENMETRA/")]
    internal class NSettingsUpdatable<T> : INSettingsUpdatable where T : INSettingsUpdatable
    {
        /// <summary>
        /// Copies every public instance property of T from newSettings onto this instance. Each
        /// property needs a public setter, and newSettings must be a T, or reflection throws.
        /// Reference-type values are assigned, not cloned, so after the copy both objects share
        /// nested objects.
        /// </summary>
        void INSettingsUpdatable.UpdateSettings(INSettingsUpdatable newSettings)
        {
            foreach (PropertyInfo propInfo in PropInfos)
            {
                PropertyInfo newSettingsProperty = MyType.GetProperty(propInfo.Name, BindingFlags.Instance | BindingFlags.Public);
                // A name that cannot be found is skipped rather than treated as an error.
                if (newSettingsProperty.NotAssigned()) continue;
                object newValue = newSettingsProperty.GetValue(newSettings);
                // SetValue targets this, so this instance must itself be a T; the cast in
                // GetValidationCode below relies on the same rule.
                propInfo.SetValue(this, newValue, null);
            }
        }

        string INSettingsUpdatable.GetValidationCode()
        {
            // The cast through object lets the interface call reach the typed overload; it throws
            // InvalidCastException if this instance is not a T.
            return GetValidationCode((T)(object)this);
        }

        #region Fields
        /// <summary>
        /// Reflection results are cached per instance and filled on first use by the properties
        /// below.
        /// </summary>
        Type tp;

        PropertyInfo[] pInfos;
        #endregion

        #region Properties

        private Type MyType
        {
            get
            {
                if (tp.NotAssigned())
                    tp = typeof(T);

                return tp;
            }
        }

        private PropertyInfo[] PropInfos
        {
            get
            {
                if (pInfos.NotAssigned())
                    pInfos = MyType.GetProperties(BindingFlags.Public | BindingFlags.Instance);

                return pInfos;
            }
        }
        #endregion
        #region Methods

        #region INSettingsUpdatable -> Methods

        public void Update(T newSettings)
        {
            ((INSettingsUpdatable)this).UpdateSettings(newSettings);
        }
        /// <summary>
        /// If someone returns null from this,it should be case sensetive.
        /// So we have to change nulls with string empthy value null != empty.
        /// either avoid this situlation to happen in the compare method.
        /// </summary>
        /// <param name="settings"></param>
        /// <returns></returns>
        public string GetValidationCode(T settings)
        {
            // Builds the signature by appending each property value's text followed by "#". For
            // example, with A = 5, B = null and C = "x", the trace is "5#" + "#" + "x#", giving
            // "5##x#".
            string hashCode = string.Empty;

            foreach (PropertyInfo pInfo in PropInfos)
            {
                PropertyInfo propInfo = MyType.GetProperty(pInfo.Name, BindingFlags.Public | BindingFlags.Instance);

                if (propInfo.NotAssigned())
                    continue;

                object val = propInfo.GetValue(settings);

                if (val == null)
                {
                    // A null value adds only the separator, so null and an empty string both
                    // produce "#" and cannot be told apart.
                    hashCode += string.Empty + "#";
                    continue;
                }

                // A nested settings object adds its own full signature, with no extra separator,
                // so nested settings are compared by content rather than by their ToString text.
                if (typeof(INSettingsUpdatable).IsAssignableFrom(val.GetType()))
                {
                    hashCode += ((INSettingsUpdatable)val).GetValidationCode();
                    continue;
                }

                // Any other value contributes its ToString text. A type whose ToString does not
                // show its content, such as a collection that returns its type name, adds the same
                // text whatever it holds.
                hashCode += val.ToString() + "#";
            }

            return hashCode;
        }

        public bool ChangeProp(T newSettings)
        {
            // Returns true when the two signatures differ. For example, "5##x#" against "6##x#"
            // reports a change, while two objects whose values give the same text report none.
            return ((INSettingsUpdatable)this).GetValidationCode() != GetValidationCode(newSettings);
        }
        #endregion

        #endregion
    }
}
