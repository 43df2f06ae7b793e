/*
 * Resolves an enum value's display name from its NEnumDisplayAttribute, else ToString; a combined
 * flags value such as "A, B" matches no field and so yields that text.
 */
using System;
using Attr = ZENMETRA.Common.Localization.Attributes;
using Res = ZENMETRA.Common.Localization.Resource;
using ZENMETRA.Common.Utils.Extensions;

namespace ZENMETRA.Common.Localization.Attributes
{
	internal static class Translator
	{
		public static string GetDisplayName(this Enum enumValue)
		{
			var attr = enumValue.GetCustomAttribute<Attr.NEnumDisplayAttribute>(true);

			if (attr.NotAssigned())
				return enumValue.ToString();

			return attr.DisplayName;
		}
	}
}
