/*
 * Lists the keys of the Content resource, which the attribute ties to its base name and to the
 * Content type.
 */
using ZENMETRA.Common.Localization.Attributes;

namespace ZENMETRA.Common.Localization.Resource
{
	/// <summary>
	/// Each member's name is its key in Content.resx.
	/// </summary>
	[NLanguageResource("ZENMETRA.Common.Localization.Resource.Content", typeof(Content))]
	internal enum ResourceEnum
	{
		ApplicationIDNotFound,
		ApplicationSecretKeyNotFound,
		AtLeastOneValueRequired,
		/// <summary>
		/// This key takes one argument: translated with "Foo", it gives "Type Foo cannot be found."
		/// </summary>
		CannotFindTypeError,
		CollectionsStopped,
		DescriptionAttrNotFound,
		DuplicityFoundInEnum,
		Error,
		FileSystemMissingTargetDirAccessRights,
		FileSystemUnableToCreate,
		ResourcePoolProviderNotInitialized,
		StoppingCollections,
		TitleNotFound,
		UnexpectedExpWhilePeriodicTask,
		ValueMustBeGreaterThan
	}
}
