/*
 * Tags an enum with initials that form the middle segment of its error codes, plus a resource enum
 * type that the constructor scans for repeated error codes.
 */
using System;
using System.Linq;
using System.Reflection;
using ZENMETRA.Common.Localization;
using ZENMETRA.Common.Localization.Resource;
using ZENMETRA.Common.Utils.Extensions;

namespace ZENMETRA.Common.ErrorRepository.Attributes
{
	[AttributeUsage(AttributeTargets.Enum, AllowMultiple = false)]
	internal class NProjectInitialsAttribute : StringAttribute
	{
		public NProjectInitialsAttribute(string projectInitials, Type resEnumType)
			: base(projectInitials)
		{
			if (resEnumType.NotAssigned())
				throw new ArgumentNullException("resEnumType");

			this.ResEnumType = resEnumType;

			// Validation runs inside the constructor, so a duplicate surfaces as an exception
			// whenever reflection builds this attribute, such as during ErrorCodeResMapper's
			// initials lookup.
			this.ValidateResourceEnum();
		}

		private void ValidateResourceEnum()
		{
			var resEnumFields = this.ResEnumType.GetFields();
			// GetFields also returns the enum's value__ instance field; it carries no error-code
			// attribute and is dropped by the Where.
			var resEnumFieldsAttrs = resEnumFields.Select(fld => new
			{
				Fld = fld,
				Attr = fld.GetCustomAttributes(typeof(NProjectErrorCodeAttribute), false).FirstOrDefault()
			})
			.Where(fld => fld.Attr.Assigned());

			// Grouping is by formatted text, so two members both marked 12 land in one group of
			// two, and that group's code text is listed in the exception message.
			var resEnumFieldsAttrsGroups = resEnumFieldsAttrs.
				GroupBy(fld => ((NProjectErrorCodeAttribute)fld.Attr).ToString())
				.Select(grp => new { ErrorCode = grp.Key, Items = grp.ToList() });

			var duplicates = resEnumFieldsAttrsGroups.Where(grp => grp.Items.Count > 1).ToList();
			
			if (duplicates.Count > 0)
				throw new Exception(ResourceEnum.DuplicityFoundInEnum.Translate(true, ResEnumType.Name, String.Join(",", duplicates.Select(grp => grp.ErrorCode).ToArray()), Environment.NewLine).Value);
		}

		public Type ResEnumType { get; private set; }
	}
}
