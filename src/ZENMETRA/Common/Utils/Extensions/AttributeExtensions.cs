using System;
using System.Linq;
using System.Reflection;
using ZENMETRA.Common.Attributes;

namespace ZENMETRA.Common.Utils.Extensions
{
	internal static class AttributeExtensions
	{
		/// <summary>
		/// Returns null when the assembly carries no ZENMETRASecurityIdAttribute.
		/// </summary>
		public static Guid? GetSecurityId(this Assembly assembly)
		{
			var attr = assembly.GetCustomAttributes<ZENMETRASecurityIdAttribute>().FirstOrDefault();
			return attr.Assigned() ? attr.SecurityId : (Guid?)null;
		}

		/// <summary>
		/// Returns null when the assembly carries no ZENMETRASecuritySecretAttribute.
		/// </summary>
		public static Guid? GetSecuritySecret(this Assembly assembly)
		{
			var attr = assembly.GetCustomAttributes<ZENMETRASecuritySecretAttribute>().FirstOrDefault();
			return attr.Assigned() ? attr.SecuritySecret : (Guid?)null;
		}

		public static string GetAppDescription(this Assembly assembly)
		{
			var attr = assembly.GetCustomAttributes<AssemblyDescriptionAttribute>().FirstOrDefault();
			return attr.Assigned() ? attr.Description : null;
		}

		public static string GetAppProduct(this Assembly assembly)
		{
			var attr = assembly.GetCustomAttributes<AssemblyProductAttribute>().FirstOrDefault();
			return attr.Assigned() ? attr.Product : null;
		}

		/// <summary>
		/// Each field is read on its own, so a missing attribute leaves only that field null. The
		/// DTO itself is always returned.
		/// </summary>
		public static SecurityInfoAttributeDTO GetSecurityInfo(this Assembly assembly)
		{
			var obj = new SecurityInfoAttributeDTO
			{
				SecurityId = assembly.GetSecurityId(),
				SecuritySecret = assembly.GetSecuritySecret(),
				Description = assembly.GetAppDescription(),
				Product = assembly.GetAppProduct()
			};

			return obj;
		}

		/// <summary>
		/// The attribute on the enum member's field; null for a value that is no named member.
		/// </summary>
		public static T GetCustomAttribute<T>(this Enum enumValue, bool inherit) where T : Attribute
		{
			var field = enumValue.GetType().GetField(enumValue.ToString());
			return field.Assigned() ? field.GetCustomAttributes(typeof(T), inherit).FirstOrDefault() as T : null;
		}
	}
}
