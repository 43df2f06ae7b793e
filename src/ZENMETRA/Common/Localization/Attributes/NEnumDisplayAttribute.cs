/*
 * Field-level display name for enum members: a supplied resource enum makes DisplayName a
 * resource-pool translation, leaving the literal only as the fallback when none is given;
 * Translator.GetDisplayName reads it.
 */
using System;
using System.ComponentModel;
using ZENMETRA.Common.Localization.ResourcePool;
using ZENMETRA.Common.Utils.Extensions;

namespace ZENMETRA.Common.Localization.Attributes
{
	[AttributeUsage(AttributeTargets.Field)]
	internal class NEnumDisplayAttribute :
		DisplayNameAttribute
	{
		public NEnumDisplayAttribute(string displayName, object resourceEnum = null)
			: base(displayName)
		{
			if (displayName.NotAssigned())
				throw new Exception(String.Format("Cannot set {1} param for type {0}", this.GetType().Name, "displayName"));

			// A non-enum resourceEnum throws InvalidCastException; null keeps the literal.
			this.ResourceID = resourceEnum.Assigned() ? (Enum)resourceEnum : null;
		}

		private Enum ResourceID;

		public override string DisplayName
		{
			get
			{
				if (this.ResourceID.NotAssigned()) return base.DisplayName;

				return NLanguageResourcePoolManager.TranslateFromResourcePool(this.ResourceID);
			}
		}

	}
}
