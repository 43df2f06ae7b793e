/*
 * Assembly-level list of resource enum types, required to hold at least one entry.
 */
using System;
using ZENMETRA.Common.Localization.Resource;

namespace ZENMETRA.Common.Localization.Attributes
{
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = false, Inherited = true)]
	internal class NResourceEnumTypesAttribute : Attribute
	{
        public NResourceEnumTypesAttribute(params Type[] resourceTypes)
        {
			if(resourceTypes == null)
                throw new ArgumentNullException("resourceTypes");

			// An empty list throws with a translated message whose placeholder is filled with the
			// parameter name; a valid array is stored as passed.
			if(resourceTypes.Length == 0)
                throw new ArgumentOutOfRangeException("resourceTypes", String.Format(NLanguageResource.Translate(ResourceEnum.AtLeastOneValueRequired), "resourceTypes"));

			this.ResourceTypes = resourceTypes;
        }

		public Type[] ResourceTypes { get; private set; }
	
	}
}
