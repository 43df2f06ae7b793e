/*
 * Default ILanguageContext that keeps the language in the calling thread's CurrentUICulture, so
 * each thread has its own setting; both methods are virtual for subclasses to replace.
 */
using System.Threading;
using ZENMETRA.Common.Localization.Extensions;
using ZENMETRA.Common.Localization.Resource;

namespace ZENMETRA.Common.Localization
{
	internal class DefaultLanguageContext : ILanguageContext
	{
		public virtual void SetCurrentLanguage(LanguageTypeEnum language)
		{
			Thread.CurrentThread.CurrentUICulture = language.ToCultureInfo();
		}

		public virtual LanguageTypeEnum GetCurrentLanguage()
		{
			return Thread.CurrentThread.CurrentUICulture.CultureInfoToLanguageTypeEnum();
		}
	}
}
