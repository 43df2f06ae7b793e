/*
 * Display-name attribute whose DisplayName is resolved through NLanguageResource.Translate(Type,
 * string) on every read, never from the base text. The enum-key constructor passes the key's enum
 * type and member name, and IEnumDisplayName lets NLanguageResource find it on enum fields.
 */
using System;
using System.ComponentModel;

namespace ZENMETRA.Common.Localization.Attributes
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    internal class NDisplayNameAttribute : DisplayNameAttribute, Localization.IEnumDisplayName
    {
        public Type ResourceType { get; private set; }
        public string Resource { get; private set; }
        public override string DisplayName
        {
            get
            {
                // Yields "[?]" plus the name when the resource manager exists but lacks the
                // string.
                return NLanguageResource.Translate(this.ResourceType, this.Resource);
            }
        }

        public NDisplayNameAttribute(Resource.ResourceEnum key) : this(key.GetType(), key.ToString())
        {
        }

        public NDisplayNameAttribute(Type resType, string resource) : base()
        {
            this.ResourceType = resType;
            this.Resource = resource;
        }
        public string GetDisplayName()
        {
            return this.DisplayName;
        }
    }
}
