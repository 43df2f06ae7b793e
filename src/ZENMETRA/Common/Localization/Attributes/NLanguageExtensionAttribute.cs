/*
 * Gives a language enum member the suffix that GetLanguageExtension appends, after an underscore,
 * to resource names.
 */
namespace ZENMETRA.Common.Localization.Attributes
{
	internal class NLanguageExtensionAttribute : NLanguageTypeAttribute
	{
        public NLanguageExtensionAttribute(string extension)
        {
            this.Extension = extension;
        }

	}
}
