#region using

using System;
using System.Linq.Expressions;
using System.Reflection;

#endregion

namespace ZENMETRA.Common.Utils
{
	/// <summary> PropertyHelper </summary>
	internal static class PropertyHelper<T>
	{
		/// <summary> Get name of property </summary>
		/// <param name="selector"> Lamda  </param>
		/// <returns> Name of property </returns>
		public static string GetName<TValue>(Expression<Func<T, TValue>> selector)
		{
			Expression body = selector;
			if (body is LambdaExpression)
			{
				body = ((LambdaExpression)body).Body;
			}

			// Only a direct property access such as x => x.Name works. A value type boxed to
			// object adds a Convert node and throws here, and a field fails the PropertyInfo cast.
			switch (body.NodeType)
			{
				case ExpressionType.MemberAccess:
					return ((PropertyInfo)((MemberExpression)body).Member).Name;
				default:
					throw new InvalidOperationException();
			}
		}
	}
}
