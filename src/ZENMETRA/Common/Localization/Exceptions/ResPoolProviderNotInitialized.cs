/*
 * Exception whose message is the translated ResourcePoolProviderNotInitialized text with the
 * provider interface name inserted as placeholder {0}.
 */
using System;
using ZENMETRA.Common.Localization.ResourcePool;
using ZENMETRA.Common.Localization.Resource;

namespace ZENMETRA.Common.Localization.Exceptions
{
	internal class ResPoolProviderNotInitialized : Exception
	{
		public ResPoolProviderNotInitialized()
			: base(String.Format(NLanguageResource.Translate(ResourceEnum.ResourcePoolProviderNotInitialized), typeof(INLanguageResourcePoolProvider).Name))
		{
		}
	}
}
