#region using

using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

#endregion

namespace ZENMETRA.Common.Utils.Extensions
{
	/// <summary> EnumerableExtensions </summary>
	internal static class EnumerableExtensions
	{
		/// <summary>
		/// Is the list null or empty.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="valueList"></param>
		/// <returns>True is list is null or empty.</returns>
		public static bool IsNullOrEmpty<T>(this IEnumerable<T> valueList)
		{
			// Count() walks the whole sequence when it is not a collection, so a lazy query is
			// fully run just to test for emptiness.
			return valueList.NotAssigned() || valueList.Count() == 0;
		}

		/// <summary>
		/// Is the dictionary null or empty.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <typeparam name="V"></typeparam>
		/// <param name="dict"></param>
		/// <returns>True is dictionary is null or empty.</returns>
		public static bool IsNullOrEmpty<T, V>(this Dictionary<T, V> dict)
		{
			return dict.NotAssigned() || dict.Keys.Count == 0;
		}

		/// <summary>
		/// Use IsNullOrEmpty instead
		/// Is the list null or empty.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="valueList"></param>
		/// <returns>True is list is null or empty.</returns>
		[Obsolete("Use IsNullOrEmpty<T> instead")]
		public static bool IsEmpty<T>(this IEnumerable<T> valueList)
		{
			return valueList.IsNullOrEmpty();
		}

		/// <summary>
		/// Is the dictionary null or empty.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <typeparam name="V"></typeparam>
		/// <param name="dict"></param>
		/// <returns>True is dictionary is null or empty.</returns>
		[Obsolete("Use IsNullOrEmpty<T, V> instead")]
		public static bool IsEmpty<T, V>(this Dictionary<T, V> dict)
		{
			return dict.IsNullOrEmpty();
		}

		/// <summary>
		/// Is the dictionary add a key/value or update an existing key with provided value.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <typeparam name="V"></typeparam>
		/// <param name="dict"></param>
		/// <param name="key"></param>
		/// <param name="value"></param>
		/// <returns>Dictionary with added or updated values</returns>
		public static Dictionary<T, V> AddOrUpdate<T, V>(this Dictionary<T, V> dict, T key, V value)
		{
			if (dict.ContainsKey(key))
			{
				dict[key] = value;
			}
			else
			{
				dict.Add(key, value);
			}

			// The same instance is returned so calls can be chained.
			return dict;
		}
		/// <summary>
		/// Is the dictionary order by value
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <typeparam name="V"></typeparam>
		/// <param name="dict"></param>
		/// <returns>Dictionary with added or updated values</returns>
		public static Dictionary<T, V> OrderByValue<T, V>(this Dictionary<T, V> dict)
		{
			return dict.OrderBy(kvp => kvp.Value).ToDictionary(pair => pair.Key, pair => pair.Value);
		}

		/// <summary>
		/// Is the list to be converted to DataTable.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="varlist"></param>
		/// <returns>DataTable.</returns>
		public static DataTable ToDataTable<T>(this IEnumerable<T> varlist)
		{
			DataTable dtReturn = new DataTable("datatable");

			// A null list gives an empty table with no columns; an empty list gives the columns
			// but no rows.
			if (varlist == null)
			{
				return dtReturn;
			}

			PropertyInfo[] oProps = typeof(T).GetProperties();

			foreach (PropertyInfo pi in oProps)
			{
				Type colType = pi.PropertyType;
				// DataColumn does not accept Nullable<T>, so an int? property becomes an int
				// column and its nulls are stored as DBNull.
				if (colType.IsGenericType &&
					colType.GetGenericTypeDefinition() == typeof(Nullable<>))
				{
					colType = colType.GetGenericArguments()[0];
				}

				dtReturn.Columns.Add(new DataColumn(pi.Name, colType));
			}

			// Rows added below keep RowState Added, since the table is not accepted again at the
			// end.
			dtReturn.AcceptChanges();

			foreach (T rec in varlist)
			{
				DataRow dr = dtReturn.NewRow();
				foreach (PropertyInfo pi in oProps)
				{
					dr[pi.Name] = pi.GetValue(rec, null) ?? DBNull.Value;
				}
				dtReturn.Rows.Add(dr);
			}

			return dtReturn;
		}

		/// <summary>
		/// Is the IList to be converted to DataTable.
		/// </summary>
		/// <param name="varlist"></param>
		/// <returns>DataTable.</returns>
		public static DataTable ToDataTable2(this IList varlist)
		{
			DataTable dtReturn = new DataTable("datatable");

			if (varlist == null)
			{
				return dtReturn;
			}

			if (varlist.Count == 0)
			{
				return dtReturn;
			}

			// Every element must be an IDictionary. Column names come from the keys of the first
			// element only; keys that appear only in later elements are dropped.
			var columns = ((IDictionary)varlist[0]).Cast<DictionaryEntry>().Select(item => item.Key.ToString()).ToList();

			foreach (string columnName in columns)
			{
				// The column type is taken from the first non-null value found in any row; if
				// every value is null the column is typed as string.
				var colValue =
					varlist.Cast<IDictionary>().Where(list => list[columnName] != null).Select(
						list => list[columnName]).FirstOrDefault();
				dtReturn.Columns.Add(columnName, colValue.Assigned() ? colValue.GetType() : typeof(string));
			}

			dtReturn.AcceptChanges();

			foreach (var rec in varlist)
			{
				var values = (IDictionary)rec;
				var tableRow = dtReturn.NewRow();

				foreach (var columnName in columns)
				{
					// Missing values are written back into the caller's dictionary before being
					// copied: decimal columns get 0, all others DBNull.
					if (values[columnName].NotAssigned())
					{
						if (dtReturn.Columns[columnName].DataType.IsAssignableFrom(typeof(decimal)))
						{
							values[columnName] = 0;
						}
						else
						{
							values[columnName] = DBNull.Value;
						}
					}

					tableRow[columnName] = values[columnName];
				}

				dtReturn.Rows.Add(tableRow);
			}

			// Unlike ToDataTable, rows end up with RowState Unchanged here.
			dtReturn.AcceptChanges();

			return dtReturn;
		}


        public static IEnumerable<TSource> DistinctBy<TSource, TKey>(
            this IEnumerable<TSource> source,
            Func<TSource, TKey> keySelector)
        {
            HashSet<TKey> seenKeys = new HashSet<TKey>();
            // Lazy: the first element for each key is kept, in source order, and the selector runs
            // once per element as the result is enumerated. Each enumeration starts a new set.
            foreach (TSource element in source)
                if (seenKeys.Add(keySelector(element)))
                    yield return element;
        }

    }
}
