/*
 * Assembly-level attribute carrying one Guid; Guid.Parse throws on a null or malformed argument
 * when reflection instantiates the attribute.
 */
using System;
using System.Runtime.CompilerServices;

namespace ZENMETRA.Common.Attributes
{
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = false)]
	internal sealed class ZENMETRASecurityIdAttribute : Attribute
	{
		public Guid SecurityId { get; set; }

		public ZENMETRASecurityIdAttribute(string securityId)
		{
			this.SecurityId = Guid.Parse(securityId);
		}
	}
}
