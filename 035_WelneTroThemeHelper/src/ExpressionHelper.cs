/*
 * Gives the name of the member or captured local that a lambda reads, e.g. "Width" from () =>
 * this.Width; any other lambda, or a null one, throws FormatException.
 */
using System;
using System.Linq.Expressions;

namespace WelneTro.Theme.Helper
{
	public static class ExpressionHelper
	{
		#region Public Methods

		public static string DeriveMemberName(Expression<Func<object>> expression)
		{
			if (expression != null)
			{
				var body = expression.Body;

				// Peels one boxing Convert node, which an int member read as object carries.
				var unaryExpression = body as UnaryExpression;
				if (unaryExpression != null)
				{
					body = unaryExpression.Operand;
				}

				var memberExpression = body as MemberExpression;
				if (memberExpression != null)
				{
					return memberExpression.Member.Name;
				}
			}

			throw new FormatException("The specified lambda must be an object member or " +
																"local variable expression. For example: () => this.MemberName or () => local");
		}

		#endregion
	}
}
