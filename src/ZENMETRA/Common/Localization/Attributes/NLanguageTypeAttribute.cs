/*
 * Base for language attributes; Extension is a settable string that derived constructors fill.
 */
using System;

namespace ZENMETRA.Common.Localization.Attributes
{
	internal class NLanguageTypeAttribute : Attribute
	{
		public string Extension { get; set; }

		public NLanguageTypeAttribute()
		{
		}
	}
}
