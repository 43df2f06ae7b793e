/*
 * Holds the process-wide ILanguageContext used by NLanguageResource: a context set through
 * SetLanguageContext wins, and setting null restores the DefaultLanguageContext.
 */
using System.Collections.Concurrent;

namespace ZENMETRA.Common.Localization
{
	internal sealed class NLanguageResourceManager
	{
		static ILanguageContext _defaultLanguagecontext = new DefaultLanguageContext();
		static ILanguageContext _currentLanguageContext;

		public static void SetLanguageContext(ILanguageContext context)
		{
			_currentLanguageContext = context;
		}

		public static ILanguageContext GetLanguageContext()
		{
			if (_currentLanguageContext != null) return _currentLanguageContext;
			
			return _defaultLanguagecontext;
		}
	}
}
