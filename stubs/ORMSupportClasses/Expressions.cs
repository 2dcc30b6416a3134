// Stand-in for the ORM runtime, written from this code's callers (not the product's source).
// Expressions: the IExpression a field can take its value from instead of a column, and the
// EntityField2 constructor for such a field.
using System;

namespace SD.LLBLGen.Pro.ORMSupportClasses
{
	/// <summary>An SQL expression; its text names its values as parameters (see DbFunctionCall).</summary>
	public partial interface IExpression
	{
		/// <summary>The SQL text; uniqueMarker numbers the parameters and is advanced past them.</summary>
		string ToQueryText(ref int uniqueMarker, bool inHavingClause);
	}

	public partial class EntityField2
	{
		private IExpression _expressionToApply;

		/// <summary>A field of no entity named name, whose value is the expression.</summary>
		public EntityField2(string name, IExpression expressionToApply)
			: this(new FieldInfo(name, null, typeof(object), false, false, true, true, 0, 0, 0, 0))
		{
			_expressionToApply = expressionToApply;
		}

		public IExpression ExpressionToApply { get { return _expressionToApply; } }
	}
}
