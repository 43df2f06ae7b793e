/*
 * Description attribute that, when given a resource enum, returns the resource-pool translation of
 * that enum instead of the literal text. GetDescription falls back to the member name for unmarked
 * values and for values that are no named member.
 */
using System;
using System.ComponentModel;
using ZENMETRA.Common.Localization.ResourcePool;
using ZENMETRA.Common.Utils.Extensions;

namespace ZENMETRA.Common.Localization.Attributes
{
	[AttributeUsage(AttributeTargets.All)]
	internal class NDescriptionAttribute :
		DescriptionAttribute
	{

		public NDescriptionAttribute(string
			description, object resourceEnum = null)
			: base(description)
		{
			if (description.NotAssigned())
        		throw new Exception(String.Format("Cannot set {1} param for type {0}", this.GetType().Name, "description"));

			// A resourceEnum argument that is not an enum throws InvalidCastException here; null
			// leaves the literal description in use.
			this.ResourceID = resourceEnum.Assigned() ? (Enum)resourceEnum : null;
		}

		private Enum ResourceID;

		public override string Description
        {
			get
			{
				if (this.ResourceID.NotAssigned()) return base.Description;

				return NLanguageResourcePoolManager.TranslateFromResourcePool(this.ResourceID);
			}
		}

		public static string GetDescription(Enum enumValue)
		{
			var attr = enumValue.GetCustomAttribute<NDescriptionAttribute>(true);

			if (attr.NotAssigned())
				return enumValue.ToString();

			return attr.Description;
		}
	}
}
