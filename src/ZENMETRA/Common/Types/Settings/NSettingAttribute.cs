/*
 * Describes how a property appears as a configurable setting. One attribute carries its type,
 * category, labels, visibility, limits, default text and an optional form and validation script.
 * GetSettingsAttribute takes all the attributes of a property and picks the NSettingAttribute if
 * one is present, or builds a default one. MergeAttributes then overlays values from the separate
 * NSettings* attributes on the same property. Because the merge runs after the choice, those
 * per-setting attributes override anything written in NSettingAttribute itself.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.Serialization;
using ZENMETRA.Common.Utils.Extensions;

namespace ZENMETRA.Common.Types.Settings
{
    /// <summary>
    /// AllowMultiple is false, so a property carries at most one of these, and the DataContract and
    /// DataMember marks let a resolved instance be serialized with DataContractSerializer.
    /// </summary>
    [Serializable]
    [DataContract(Name = "NSettingAttribute", Namespace = "http://www.vendor.example/ZENMETRA/")]
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    internal class NSettingAttribute : Attribute
    {
        [DataMember]
        public NSettingType Type { get; set; }

        [DataMember]
        public string Category { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public bool Visible { get; set; }

        [DataMember]
        public bool Readonly { get; set; }

        [DataMember]
        public bool Serialize { get; set; }

        [DataMember]
        public string SerializeName { get; set; }

        [DataMember]
        public string DisplayName { get; set; }

        [DataMember]
        public bool Required { get; set; }

        [DataMember]
        public string DefaultValue { get; set; }

        [DataMember]
        public double MaxValue { get; set; }

        [DataMember]
        public double MinValue { get; set; }

        [DataMember]
        public string CustomFormAssemblyQualifiedName { get; set; }

        [DataMember]
        public string ValidationScript { get; set; }

        /// <summary>
        /// Defers to the typed constructor, so a bare [NSetting] gets the same defaults as one
        /// written with NSettingType.Default.
        /// </summary>
        public NSettingAttribute()
            : this(NSettingType.Default)
        { }

        /// <summary>
        /// Required, Description, DisplayName and SerializeName are not set here, so they stay
        /// false or null unless a named argument or the merge supplies them.
        /// </summary>
        public NSettingAttribute(NSettingType type)
        {
            this.Type = type;
            this.Visible = true;
            this.Readonly = false;
            // Every setting falls into this fixed category unless the attribute or an
            // NSettingsCategoryAttribute names another.
            this.Category = "Ayarlar";
            this.Serialize = true;
            this.DefaultValue = string.Empty;
            this.MinValue = 0;
            this.MaxValue = 0;
            this.CustomFormAssemblyQualifiedName = null;
            this.ValidationScript = null;
        }

        /// <summary>
        /// Gets a list of attributes and merges the values of them with the current attribute values.
        /// </summary>
        /// <param name="attributes">The collection of attributes to be merged with this instance values.</param>
        /// <returns></returns>
        public NSettingAttribute MergeAttributes(IEnumerable<Attribute> attributes)
        {
            // With nothing to merge, the instance is returned unchanged.
            if (attributes.NotAssigned())
            {
                return this;
            }

            foreach (var attribute in attributes)
            {
                // Matching compares exact runtime types, so a subclass of any of these attributes
                // is skipped. If the sequence holds two attributes of the same type, the later one
                // wins. NSettingAttribute itself and unrelated attributes fall through every
                // branch.
                if (attribute.GetType() == typeof(NSettingsCategoryAttribute))
                {
                    this.Category = ((NSettingsCategoryAttribute)attribute).Category;
                }
                else if (attribute.GetType() == typeof(NSettingsCustomFormAttribute))
                {
                    this.CustomFormAssemblyQualifiedName = ((NSettingsCustomFormAttribute)attribute).AssemblyQualifiedName;
                }
                else if (attribute.GetType() == typeof(NSettingsDefaultValueAttribute))
                {
                    this.DefaultValue = ((NSettingsDefaultValueAttribute)attribute).DefaultValue;
                }
                else if (attribute.GetType() == typeof(NSettingsDescriptionAttribute))
                {
                    this.Description = ((NSettingsDescriptionAttribute)attribute).Description;
                }
                else if (attribute.GetType() == typeof(NSettingsDisplayNameAttribute))
                {
                    this.DisplayName = ((NSettingsDisplayNameAttribute)attribute).DisplayName;
                }
                else if (attribute.GetType() == typeof(NSettingsMaxValueAttribute))
                {
                    this.MaxValue = ((NSettingsMaxValueAttribute)attribute).MaxValue;
                }
                else if (attribute.GetType() == typeof(NSettingsMinValueAttribute))
                {
                    this.MinValue = ((NSettingsMinValueAttribute)attribute).MinValue;
                }
                else if (attribute.GetType() == typeof(NSettingsReadonlyAttribute))
                {
                    this.Readonly = ((NSettingsReadonlyAttribute)attribute).Readonly;
                }
                else if (attribute.GetType() == typeof(NSettingsRequiredAttribute))
                {
                    this.Required = ((NSettingsRequiredAttribute)attribute).Require;
                }
                else if (attribute.GetType() == typeof(NSettingsValidationAttribute))
                {
                    this.ValidationScript = ((NSettingsValidationAttribute)attribute).Script;
                }
                else if (attribute.GetType() == typeof(NSettingsVisibilityAttribute))
                {
                    this.Visible = ((NSettingsVisibilityAttribute)attribute).Visible;
                }
            }

            // The same instance is returned, changed in place, so the call can be chained.
            return this;
        }

        /// <summary>
        /// Retrieve an attribute from a group of attributes.
        /// </summary>
        public static NSettingAttribute GetSettingsAttribute(IEnumerable<Attribute> attributes)
        {
            // Only the first exact NSettingAttribute is taken, yet the whole sequence is still
            // passed to the merge below. A null sequence throws from Where before anything else
            // runs.
            var attribute = (NSettingAttribute)attributes.Where(a => a.GetType() == typeof(NSettingAttribute)).FirstOrDefault();

            if (attribute.NotAssigned())
            {
                // A property marked only with NSettings* attributes still gets a full set of
                // defaults to merge onto.
                attribute = new NSettingAttribute(NSettingType.Default);
            }

            return attribute.MergeAttributes(attributes);
        }

    }
    
}
