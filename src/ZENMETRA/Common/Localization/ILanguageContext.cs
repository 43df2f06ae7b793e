/*
 * Contract for setting and reading back a current LanguageTypeEnum.
 */
namespace ZENMETRA.Common.Localization
{
	internal interface ILanguageContext
	{
		void SetCurrentLanguage(LanguageTypeEnum language);
		LanguageTypeEnum GetCurrentLanguage();
	}
}
