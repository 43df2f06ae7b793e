using System;
using System.IO;

namespace ZENMETRA.Common.Utils.Extensions
{
	internal static class StringExtensions
	{
		/// <summary>
		/// Left pads to the given length, e.g. "7" with '0' and 4 gives "0007".
		/// </summary>
		public static string FillWPrefix(this string str, char prefix, int length)
		{
			return (str ?? string.Empty).PadLeft(length, prefix);
		}

		public static string AddPfxIfSrcExists(this string str, string prefix)
		{
			return str.Assigned() ? prefix + str : str;
		}

		public static string AddSfxIfSrcExists(this string str, string suffix)
		{
			return str.Assigned() ? str + suffix : str;
		}

		/// <summary>
		/// The text is Base64, so any binary content makes the round trip through StreamToStr.
		/// </summary>
		public static MemoryStream StrToStream(this string str)
		{
			return new MemoryStream(Convert.FromBase64String(str));
		}

		/// <summary>
		/// Reads the whole stream from its start, whatever its position.
		/// </summary>
		public static string StreamToStr(this Stream stream)
		{
			using (var copy = new MemoryStream())
			{
				stream.Position = 0;
				stream.CopyTo(copy);
				return Convert.ToBase64String(copy.ToArray());
			}
		}
	}
}
