/*
 * Assembly-level name whose text ErrorCodeResMapper puts first in the error codes of enums
 * declared in that assembly; StringAttribute rejects a missing name.
 */
using System;
using ZENMETRA.Common.Localization.Resource;
using ZENMETRA.Common.Utils.Extensions;
namespace ZENMETRA.Common.ErrorRepository.Attributes
{
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = false)]
	internal sealed class NProjectCollectionAttribute : StringAttribute
	{
		public NProjectCollectionAttribute(string projectCollectionName)
			: base(projectCollectionName)
		{
		}
	}
}
