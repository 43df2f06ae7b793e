/*
 * Marks an enum member with a positive error number; its FillWPrefix-formatted text from ToString
 * is what both the duplicate check and ErrorCodeResMapper compare and emit.
 */
using System;
using ZENMETRA.Common.Localization;
using ZENMETRA.Common.Localization.Resource;
using ZENMETRA.Common.Utils;
using ZENMETRA.Common.Utils.Extensions;

namespace ZENMETRA.Common.ErrorRepository.Attributes
{
	[AttributeUsage(AttributeTargets.Field)]
	internal class NProjectErrorCodeAttribute : Attribute
	{
		public NProjectErrorCodeAttribute(int errNo)
		{
			// Zero and negative numbers throw here, that is, at the moment reflection materializes
			// the attribute, not at compile time.
			if (errNo <= 0)
				throw new ArgumentOutOfRangeException("errNo", ResourceEnum.ValueMustBeGreaterThan.Translate(true).Value);
			
			this.ErrorCode = errNo;
		}

		public int ErrorCode { get; private set; }

		public override string ToString()
		{
			return this.ErrorCode.ToString().FillWPrefix('0', 4);
		}
	}
}
