/*
 * Base for attributes that carry one required string: the constructor throws ArgumentNullException
 * when NotAssigned holds, and ToString returns the text unchanged for callers that build codes
 * from it.
 */
using System;

using ZENMETRA.Common.Utils;
using ZENMETRA.Common.Utils.Extensions;
using ZENMETRA.Common.Localization;

namespace ZENMETRA.Common.ErrorRepository.Attributes
{
	abstract class StringAttribute : Attribute
	{
		public StringAttribute(string value)
		{
			if (value.NotAssigned()) throw new ArgumentNullException("value");

			this.Value = value;
		}

		public string Value { get; private set; }

		public override string ToString()
		{
			return this.Value;
		}

	}
}
