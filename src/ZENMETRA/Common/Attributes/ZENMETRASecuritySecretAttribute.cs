/*
 * Assembly-level attribute holding a second Guid, parsed the same way, so malformed text throws
 * when the attribute is instantiated.
 */
using System;

namespace ZENMETRA.Common.Attributes
{
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = false)]
	internal sealed class ZENMETRASecuritySecretAttribute : Attribute
	{
        public Guid SecuritySecret  { get; set; }

		public ZENMETRASecuritySecretAttribute(string appSecret)
		{
			this.SecuritySecret = Guid.Parse(appSecret);
		}
	}
}
