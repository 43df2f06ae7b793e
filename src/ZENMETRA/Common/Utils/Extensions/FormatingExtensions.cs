#region using

using System.Globalization;
using System.Threading;

#endregion

namespace ZENMETRA.Common.Utils.Extensions
{
	/// <summary> FormatingExtensions </summary>
	internal static class FormatingExtensions
	{
		/// <summary> Get the culture of the current UI thread </summary>
		/// <returns> CultureInfo </returns>
		public static CultureInfo GetUICulture()
		{
			return Thread.CurrentThread.CurrentUICulture;
		}

		/// <summary> Get the number group separator </summary>
		public static string GetNumberGroupSeparator()
		{
			// Reads the currency group separator, which can differ from
			// NumberFormat.NumberGroupSeparator in some cultures.
			return GetUICulture().NumberFormat.CurrencyGroupSeparator;
		}

		/// <summary> Get the currency symbol </summary>
		public static string GetCurrencySymbol()
		{
			return GetUICulture().NumberFormat.CurrencySymbol;
		}

		/// <summary> Get the decimal separator from current thread info </summary>
		public static string GetDecimalSeparator()
		{
			// Also the currency variant, not NumberDecimalSeparator.
			return GetUICulture().NumberFormat.CurrencyDecimalSeparator;
		}

		/// <summary> Get the shortdate format for Current UI Culture </summary>
		public static string GetShortDatePattern()
		{
			return GetUICulture().DateTimeFormat.ShortDatePattern;
		}

		/// <summary> Get the datetime format for Current UI Culture </summary>
		public static string GetDateTimePattern()
		{
			return GetUICulture().DateTimeFormat.FullDateTimePattern;
		}

		/// <summary> Get the shortdate format for Current UI Culture </summary>
		public static string GetDatePattern()
		{
			// Returns the same value as GetShortDatePattern.
			return GetUICulture().DateTimeFormat.ShortDatePattern;
		}

		/// <summary> Get the shorttime format for Current UI Culture </summary>
		public static string GetTimePattern()
		{
			return GetUICulture().DateTimeFormat.ShortTimePattern;
		}

		public static string GetNumberFormat(int decimalDigit)
		{
			// Zero or negative digits give "0" with no group separator; 3 gives "#,0.000".
			if (decimalDigit <= 0)
			{
				return "0";
			}

			return "#,0." + "".PadRight(decimalDigit, '0');
		}
	}
}
