using System;

namespace ZENMETRA.Common.Utils.Extensions
{
	internal static class ObjectExtensions
	{
		/// <summary>
		/// Not null; a Nullable counts only with a value.
		/// </summary>
		public static bool Assigned<T>(this T obj)
		{
			return obj != null;
		}

		public static bool NotAssigned<T>(this T obj)
		{
			return !obj.Assigned();
		}

		/// <summary>
		/// An empty string counts as not assigned.
		/// </summary>
		public static bool Assigned(this string str)
		{
			return !string.IsNullOrEmpty(str);
		}

		public static bool NotAssigned(this string str)
		{
			return string.IsNullOrEmpty(str);
		}

		/// <summary>
		/// True when the exception, one of its inner exceptions or one inside an
		/// AggregateException is a TEx.
		/// </summary>
		public static bool ActualExceptionIs<TEx>(this Exception ex) where TEx : Exception
		{
			if (ex.NotAssigned())
				return false;

			if (ex is TEx)
				return true;

			var aggregate = ex as AggregateException;
			if (aggregate.Assigned())
			{
				foreach (var inner in aggregate.InnerExceptions)
				{
					if (inner.ActualExceptionIs<TEx>())
						return true;
				}
			}

			return ex.InnerException.ActualExceptionIs<TEx>();
		}

		public static int ToInt(this double value)
		{
			return Convert.ToInt32(value);
		}
	}
}
