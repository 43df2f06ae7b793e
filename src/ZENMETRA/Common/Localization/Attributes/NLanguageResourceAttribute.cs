/*
 * Names the compiled resource and the type whose assembly holds it; NLanguageResource builds and
 * caches a ResourceManager from these and registers it under Alias when set.
 */
using System;

namespace ZENMETRA.Common.Localization.Attributes
{
	internal class NLanguageResourceAttribute : Attribute
	{
		public string Resource { get; set; }
		public Type Type { get; set; }
		public string Alias { get; set; }

		public NLanguageResourceAttribute(string resource, Type type)
		{
			this.Resource = resource;
			this.Type = type;
		}
	}
}
