/*
 * Language-type attribute that stores its constructor argument in the inherited Extension
 * property.
 */
namespace ZENMETRA.Common.Localization.Attributes
{
	internal class NLanguageCultureNameAttribute : NLanguageTypeAttribute
	{
		public NLanguageCultureNameAttribute(string extension)
		{
			this.Extension = extension;
		}
	}
}
