// Stand-in for the ORM runtime, written from this code's callers (not the product's source).
// Sorting: a sort clause (field and direction), built with `field | SortOperator`, and the sort
// expression, an ordered list of clauses; InMemoryQuery.Sort / Compare apply them to entities.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace SD.LLBLGen.Pro.ORMSupportClasses
{
	public enum SortOperator { Ascending, Descending }

	/// <summary>Sort on one field in one direction.</summary>
	public partial interface ISortClause
	{
		IEntityFieldCore FieldToSortCore { get; }
		SortOperator SortOperatorToUse { get; }
	}

	public partial class SortClause : ISortClause
	{
		private IEntityFieldCore _field;
		private SortOperator _sortOperator;

		public SortClause(IEntityField field, SortOperator sortOperator)
		{
			_field = field;
			_sortOperator = sortOperator;
		}

		public SortClause(IEntityField2 field, IFieldPersistenceInfo persistenceInfo, SortOperator sortOperator)
		{
			_field = field;
			_sortOperator = sortOperator;
		}

		public IEntityFieldCore FieldToSortCore { get { return _field; } }
		public SortOperator SortOperatorToUse { get { return _sortOperator; } }
	}

	/// <summary>Sort clauses, the first deciding first.</summary>
	public partial interface ISortExpression : IEnumerable<ISortClause>
	{
	}

	public partial class SortExpression : Collection<ISortClause>, ISortExpression
	{
		public SortExpression()
		{
		}

		public SortExpression(ISortClause sortClause)
		{
			Add(sortClause);
		}
	}

	/// <summary>`field | SortOperator` gives a sort clause on the field.</summary>
	public partial class EntityField2
	{
		public static SortClause operator |(EntityField2 field, SortOperator sortOperator)
		{
			return new SortClause(field, null, sortOperator);
		}
	}
}
