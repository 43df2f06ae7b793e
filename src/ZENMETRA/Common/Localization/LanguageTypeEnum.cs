using ZENMETRA.Common.Localization.Attributes;

namespace ZENMETRA.Common.Localization
{
	/// <summary>
	/// Zero is the default language, served by the base resource without an extension.
	/// </summary>
	internal enum LanguageTypeEnum
	{
		[NLanguageExtension("tr"), NLanguageCultureName("tr-TR")]
		Turkish = 0,

		[NLanguageExtension("en"), NLanguageCultureName("en-US")]
		English = 1
	}
}
