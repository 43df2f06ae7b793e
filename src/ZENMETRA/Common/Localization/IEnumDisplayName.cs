/*
 * Contract for a type that gives its own display name.
 */
namespace ZENMETRA.Common.Localization
{
	internal interface IEnumDisplayName
	{
		string GetDisplayName();
	}
}
