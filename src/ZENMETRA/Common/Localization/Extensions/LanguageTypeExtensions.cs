/*
 * Maps each LanguageTypeEnum member to a culture by the culture name on its
 * NLanguageCultureNameAttribute. It maps a culture back by trying every member in turn.
 */
using System;
using System.Globalization;
using System.Linq;
using ZENMETRA.Common.Localization.Attributes;
using ZENMETRA.Common.Utils.Extensions;

namespace ZENMETRA.Common.Localization.Extensions
{
	internal static class LanguageTypeExtensions
	{
		public static CultureInfo ToCultureInfo(this LanguageTypeEnum language)
		{
			return CultureInfo.GetCultureInfo(((Enum)language).GetCustomAttribute<NLanguageCultureNameAttribute>(false).Extension);
		}

		/// <summary>
		/// A culture of no known language gives the default language.
		/// </summary>
		public static LanguageTypeEnum CultureInfoToLanguageTypeEnum(this CultureInfo culture)
		{
			// Cultures are matched by exact name, so "tr" does not match "tr-TR".
			return Enum.GetValues(typeof(LanguageTypeEnum)).Cast<LanguageTypeEnum>()
				.FirstOrDefault(lang => lang.ToCultureInfo().Name == culture.Name);
		}
	}
}
