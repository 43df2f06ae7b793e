/*
 * Translates enum members and named resources through ResourceManagers found via
 * NLanguageResourceAttribute on a resource type. Managers are cached per language and type, and
 * also by alias when the attribute declares one. Translation tries the language-specific resource
 * set, then the default-language one, and, when no resource set exists at all, an IEnumDisplayName
 * attribute on the enum field. LanguageRepository separately maps module ids to resource types.
 */
using System.Collections.Concurrent;
using System.Globalization;
using System.Resources;
using Attr = ZENMETRA.Common.Localization.Attributes;
using ZENMETRA.Common.Utils.Extensions;

namespace ZENMETRA.Common.Localization
{
	internal static class NLanguageResource
	{
        static readonly ConcurrentDictionary<string, ResourceManager> ResourceManagers = new ConcurrentDictionary<string, ResourceManager>();
        static readonly ConcurrentDictionary<string, ResourceManager> ResourceManagersWithAliases = new ConcurrentDictionary<string, ResourceManager>();

        static string GetResourceManagersWithLangKey(System.Type type, LanguageTypeEnum languageType)
        {
            // For language member L and type T the key is "L_T", so each language gets its own
            // cached manager per type.
            return string.Format("{0}_{1}", languageType.ToString(), type.ToString());
        }

		static string GetLanguageExtension(LanguageTypeEnum languageType)
		{
			// Value 0 is the default language and uses the base resource name; others append "_"
			// plus their extension, e.g. extension "de" turns "App.Res" into "App.Res_de".
			if (languageType != 0)
			{
				var attr = ((System.Enum)languageType).GetCustomAttribute<Attr.NLanguageExtensionAttribute>(true);
				if (attr.Assigned())
					return "_" + attr.Extension;
			}

			return string.Empty;
		}

        static ResourceManager GetResourceManager(System.Type type)
        {
			return GetResourceManager(type, default(LanguageTypeEnum));
        }

		static ResourceManager GetResourceManager(System.Type type, LanguageTypeEnum languageType)
		{
			ResourceManager result = null;
			// Only successful builds are cached, so a type without a usable resource is
			// re-examined on every call.
			ResourceManagers.TryGetValue(GetResourceManagersWithLangKey(type, languageType), out result);
			if (result != null) return result;

			var attributes = type.GetCustomAttributes(typeof(Attr.NLanguageResourceAttribute), false);
			if (attributes.Length == 0) return null;

			var resAttr = attributes[0] as Attr.NLanguageResourceAttribute;
			if (resAttr != null)
			{
				var resrc = resAttr.Resource + GetLanguageExtension(languageType);
				var baseType = resAttr.Type;
                if (!string.IsNullOrEmpty(resrc) && baseType != null)
				{
					// The resource name must also resolve to a type in baseType's assembly;
					// otherwise no manager is made.
					if (baseType.Assembly.GetType(resrc) == null) return null;
					result = new ResourceManager(resrc, baseType.Assembly);
					ResourceManagers.TryAdd(GetResourceManagersWithLangKey(type, languageType), result);
					if (!string.IsNullOrEmpty(resAttr.Alias))
					{
						// TryAdd keeps the first manager registered under an alias, and an alias
						// becomes usable by Translate(string, string) only after this method has
						// built its type's manager.
						ResourceManagersWithAliases.TryAdd(resAttr.Alias, result);
					}
					return result;
				}
			}
			return null;
		}

		public static string Translate(this System.Enum key, LanguageTypeEnum languageType)
		{
			if (key == null) return string.Empty;

			// Falls back to the member name only when the lookup yields null or empty; a missing
			// string comes back as "[?]" plus the name and is returned as is.
			var result = InnerTranslate(key.GetType(), key.ToString(), languageType);
			if (!string.IsNullOrEmpty(result)) return result;
			return key.ToString();
		}

		public static string Translate(this System.Enum key)
        {
			if (key == null) return string.Empty;

            var result = InnerTranslate(key.GetType(), key.ToString());
            if (!string.IsNullOrEmpty(result)) return result;
            return key.ToString();
        }

	/// <summary>
	/// Unlike the enum overloads there is no member-name fallback, so the result may be "[?]" plus
	/// resource.
	/// </summary>
	public static string Translate(System.Type resType, string resource)
        {
			if (resource == null) return string.Empty;
            return InnerTranslate(resType, resource);
        }
	
	/// <summary>
	/// Returns empty for a null or unregistered alias and "[?]" when the alias's manager lacks the
	/// string.
	/// </summary>
	public static string Translate(string resAlias, string resource)
	{
		if (resAlias == null) return string.Empty;
			ResourceManager result = null;
			ResourceManagersWithAliases.TryGetValue(resAlias, out result);
			if (result == null) return string.Empty;
			var resStr = result.GetString(resource, CultureInfo.CurrentCulture);
			if (string.IsNullOrEmpty(resStr))
			{
				return "[?]";
			}
			return resStr;
	}
	
        public static string TranslateNonLangEnum(this System.Enum @enum)
        {
			if (@enum == null) return string.Empty;
            return InnerTranslateNonLangEnum(@enum.GetType(), @enum.ToString());
        }

        static string InnerTranslateNonLangEnum(System.Type resType, string resource)
        {
			System.Reflection.FieldInfo fieldInfo = resType.GetField(resource);

			if (fieldInfo != null)
			{
				// Matches any attribute implementing IEnumDisplayName, such as
				// NDisplayNameAttribute; the first one supplies the text, otherwise the member
				// name is returned.
				IEnumDisplayName[] attribArray = fieldInfo.GetCustomAttributes(typeof(IEnumDisplayName), false) as IEnumDisplayName[]; 

				if (attribArray != null && attribArray.Length > 0)
				{
					return attribArray[0].GetDisplayName();
				}
			}
			return resource;
        }

		static string InnerTranslate(System.Type resType, string resource)
        {
			// The language comes from the active ILanguageContext, by default the thread's UI
			// culture.
			var lang = NLanguageResourceManager.GetLanguageContext().GetCurrentLanguage();
			return InnerTranslate(resType, resource, lang);
		}

		static string InnerTranslate(System.Type resType, string resource, LanguageTypeEnum languageType)
		{
			// A nonzero language without its own resource set falls back to the default-language
			// manager.
			var resmgr = GetResourceManager(resType, languageType);
			if (resmgr == null && languageType != 0)
                resmgr = GetResourceManager(resType);
			if (resmgr != null)
			{
			    // The lookup culture is CultureInfo.CurrentCulture; the language choice enters
			    // only through the resource name suffix.
			    var resStr = resmgr.GetString(resource, CultureInfo.CurrentCulture);
			    if (!string.IsNullOrEmpty(resStr))
					return resStr;
			}
			else
                return InnerTranslateNonLangEnum(resType, resource);
			// Reached when a manager exists but lacks the string: resource "Foo" yields "[?]Foo".
			return "[?]" + resource;
		}

		/// <summary>
		/// Registry of resource types per module id; TryAdd keeps the first type for an id, and
		/// GetModuleResource returns null for unknown ids.
		/// </summary>
		public class LanguageRepository
		{
			static ConcurrentDictionary<int, System.Type> _moduleResources;

			static LanguageRepository()
            {
                _moduleResources = new ConcurrentDictionary<int, System.Type>();
            }

			public static void AddModuleResource(int moduleId, System.Type resourceType)
			{
				_moduleResources.TryAdd(moduleId, resourceType);
			}

			public static System.Type GetModuleResource(int moduleId)
			{
				System.Type result = null;
				_moduleResources.TryGetValue(moduleId, out result);
				return result;
			}
		}
	}
}
