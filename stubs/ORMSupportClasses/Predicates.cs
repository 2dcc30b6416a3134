// Stand-in for the ORM runtime, written from this code's callers (not the product's source).
// Predicates: the filters of fetches and views (field against value, field in a subquery set,
// full-text words, delegate, and expressions joining them with AND / OR), the operators that build
// them from fields (field == value, field != value), and their in-memory evaluation.
//
// Evaluation API (for views, collections, the in-memory adapter and tests): see InMemoryQuery in
// PredicateEvaluation.cs. InMemoryQuery.Matches(predicate, entity) tells whether an entity passes;
// each predicate reads the values of its fields from the entity by field Name.
using System;
using System.Collections.Generic;

namespace SD.LLBLGen.Pro.ORMSupportClasses
{
	public enum ComparisonOperator { None, Equal, NotEqual, GreaterThan, LesserThan }

	public enum SetOperator { In }

	public enum FullTextSearchOperator { Contains }

	/// <summary>Persistence info (table and column) of a field; the in-memory store needs none.</summary>
	public partial interface IFieldPersistenceInfo
	{
	}

	public partial interface IPredicateExpression : IPredicate
	{
		/// <summary>Adds the predicate joined with AND.</summary>
		void Add(IPredicate predicate);
		void AddWithAnd(IPredicate predicate);
	}

	/// <summary>Base of every predicate: evaluation against a row, turned over when Negate is set.</summary>
	public abstract partial class Predicate : IPredicate
	{
		private bool _negate;

		/// <summary>When set, the predicate passes exactly the rows it would otherwise reject.</summary>
		public bool Negate
		{
			get { return _negate; }
			set { _negate = value; }
		}

		internal bool Interpret(QueryRow row)
		{
			return InterpretCore(row) != _negate;
		}

		internal abstract bool InterpretCore(QueryRow row);
	}

	/// <summary>Predicates joined left to right with AND / OR; AND binds tighter than OR, as in SQL, and
	/// an expression added as an element counts as one parenthesized term. An empty expression is true.</summary>
	public partial class PredicateExpression : Predicate, IPredicateExpression
	{
		private readonly List<IPredicate> _predicates = new List<IPredicate>();
		// _joinedWithOr[i]: element i is joined to what precedes it with OR (false for the first).
		private readonly List<bool> _joinedWithOr = new List<bool>();

		public PredicateExpression()
		{
		}

		public PredicateExpression(IPredicate predicate)
		{
			Add(predicate);
		}

		public void Add(IPredicate predicate)
		{
			AddWithAnd(predicate);
		}

		public void AddWithAnd(IPredicate predicate)
		{
			_predicates.Add(predicate);
			_joinedWithOr.Add(false);
		}

		public void AddWithOr(IPredicate predicate)
		{
			_predicates.Add(predicate);
			_joinedWithOr.Add(_predicates.Count > 1);
		}

		internal override bool InterpretCore(QueryRow row)
		{
			bool result = false;
			bool andGroup = true;
			for(int i = 0; i < _predicates.Count; i++)
			{
				if(_joinedWithOr[i])
				{
					result |= andGroup;
					andGroup = true;
				}
				if(andGroup)
				{
					andGroup = ((Predicate)_predicates[i]).Interpret(row);
				}
			}
			return result | andGroup;
		}
	}

	/// <summary>field op value. A null or DBNull value tests for null (Equal: IS NULL, NotEqual: IS NOT
	/// NULL); a field as value compares the two fields, so a field compared with itself always passes.
	/// Otherwise a null field value fails every comparison, as in SQL.</summary>
	public partial class FieldCompareValuePredicate : Predicate
	{
		private IEntityFieldCore _field;
		private ComparisonOperator _operator;
		private object _value;
		private string _objectAlias;

		public FieldCompareValuePredicate(IEntityField field, ComparisonOperator comparisonOperator, object value)
			: this(field, null, comparisonOperator, value, null, false)
		{
		}

		public FieldCompareValuePredicate(IEntityField2 field, IFieldPersistenceInfo persistenceInfo, ComparisonOperator comparisonOperator, object value)
			: this(field, persistenceInfo, comparisonOperator, value, null, false)
		{
		}

		public FieldCompareValuePredicate(IEntityFieldCore field, IFieldPersistenceInfo persistenceInfo, ComparisonOperator comparisonOperator, object value, string objectAlias, bool negate)
		{
			_field = field;
			_operator = comparisonOperator;
			_value = value;
			_objectAlias = objectAlias;
			Negate = negate;
		}

		public ComparisonOperator Operator { get { return _operator; } }
		public object Value { get { return _value; } }

		internal override bool InterpretCore(QueryRow row)
		{
			object fieldValue = row.ValueOf(_field);
			IEntityFieldCore otherField = _value as IEntityFieldCore;
			object value = (otherField != null) ? row.ValueOf(otherField) : _value;
			if(value == null || value == DBNull.Value)
			{
				switch(_operator)
				{
					case ComparisonOperator.Equal:
						return fieldValue == null;
					case ComparisonOperator.NotEqual:
						return fieldValue != null;
				}
				if(otherField == null)
				{
					throw new InvalidOperationException("Only Equal and NotEqual can compare with null.");
				}
				return false;
			}
			if(fieldValue == null)
			{
				return false;
			}
			switch(_operator)
			{
				case ComparisonOperator.Equal:
					return InMemoryQuery.AreEqual(fieldValue, value);
				case ComparisonOperator.NotEqual:
					return !InMemoryQuery.AreEqual(fieldValue, value);
				case ComparisonOperator.GreaterThan:
					return InMemoryQuery.CompareValues(fieldValue, value) > 0;
				case ComparisonOperator.LesserThan:
					return InMemoryQuery.CompareValues(fieldValue, value) < 0;
				default:
					throw new InvalidOperationException(String.Format("Operator '{0}' cannot be evaluated.", _operator));
			}
		}
	}

	/// <summary>field IN (SELECT setField FROM its entity WHERE filter ORDER BY sorter, the first
	/// maxNumberOfItems rows when above 0); NOT IN when negate is set. In memory the rows of the
	/// subquery are the entities the row's set source gives for setField; the relations are not
	/// joined, so the filter must name fields of setField's entity. A null field value is in no set.</summary>
	public partial class FieldCompareSetPredicate : Predicate
	{
		private IEntityFieldCore _field;
		private IEntityFieldCore _setField;
		private SetOperator _operator;
		private IPredicate _filter;
		private IRelationCollection _relations;
		private string _objectAlias;
		private int _maxNumberOfItems;
		private ISortExpression _sorter;
		private IGroupByCollection _groupBy;

		public FieldCompareSetPredicate(IEntityField2 field, IFieldPersistenceInfo persistenceInfoField, IEntityField2 setField, IFieldPersistenceInfo persistenceInfoSetField,
			SetOperator operatorToUse, IPredicate filter, IRelationCollection relations, string objectAlias, int maxNumberOfItemsToReturn, ISortExpression sorter, bool negate, IGroupByCollection groupByClause)
		{
			_field = field;
			_setField = setField;
			_operator = operatorToUse;
			_filter = filter;
			_relations = relations;
			_objectAlias = objectAlias;
			_maxNumberOfItems = maxNumberOfItemsToReturn;
			_sorter = sorter;
			_groupBy = groupByClause;
			Negate = negate;
		}

		public IPredicate Filter { get { return _filter; } }
		public IRelationCollection Relations { get { return _relations; } }

		internal override bool InterpretCore(QueryRow row)
		{
			object fieldValue = row.ValueOf(_field);
			if(fieldValue == null)
			{
				return false;
			}
			if(row.SetSource == null)
			{
				throw new NotSupportedException("A set predicate needs the stored entities to select its set from.");
			}
			List<IEntityCore> setRows = new List<IEntityCore>();
			foreach(IEntityCore candidate in row.SetSource(_setField))
			{
				if(_filter == null || InMemoryQuery.Matches(_filter, candidate, null, row.SetSource))
				{
					setRows.Add(candidate);
				}
			}
			setRows = InMemoryQuery.Sort(setRows, _sorter);
			int count = (_maxNumberOfItems > 0) ? Math.Min(_maxNumberOfItems, setRows.Count) : setRows.Count;
			for(int i = 0; i < count; i++)
			{
				object setValue = QueryRow.ValueOf(setRows[i], _setField);
				if(setValue != null && InMemoryQuery.AreEqual(fieldValue, setValue))
				{
					return true;
				}
			}
			return false;
		}
	}

	/// <summary>Full-text search in the fields: passes when any of them holds the pattern's words in
	/// that order (case ignored). The pattern is a word or phrase, optionally in double quotes; a
	/// trailing * makes its last word a prefix ("bar*" matches "barn").</summary>
	public partial class FieldFullTextSearchPredicate : Predicate
	{
		private IEntityFieldCore[] _fields;
		private FullTextSearchOperator _operator;
		private string _pattern;

		public FieldFullTextSearchPredicate(IEntityFieldCore[] fields, FullTextSearchOperator operatorToUse, string pattern)
		{
			_fields = fields;
			_operator = operatorToUse;
			_pattern = pattern;
		}

		public IEntityFieldCore[] Fields { get { return _fields; } }

		internal override bool InterpretCore(QueryRow row)
		{
			string pattern = _pattern.Trim().Trim('"').Trim();
			bool lastIsPrefix = pattern.EndsWith("*");
			List<string> searched = InMemoryQuery.Words(pattern.TrimEnd('*'));
			foreach(IEntityFieldCore field in _fields)
			{
				object value = row.ValueOf(field);
				if(value != null && InMemoryQuery.ContainsWords(InMemoryQuery.Words(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture)), searched, lastIsPrefix))
				{
					return true;
				}
			}
			return false;
		}
	}

	/// <summary>Decides for one entity whether it passes a DelegatePredicate.</summary>
	public delegate bool DelegatePredicateCallback(IEntityCore entity);

	/// <summary>Passes the entities the callback returns true for.</summary>
	public partial class DelegatePredicate : Predicate
	{
		private DelegatePredicateCallback _callback;

		public DelegatePredicate(DelegatePredicateCallback callback)
		{
			_callback = callback;
		}

		internal override bool InterpretCore(QueryRow row)
		{
			if(row.Entity == null)
			{
				throw new NotSupportedException("A delegate predicate is evaluated against entities only.");
			}
			return _callback(row.Entity);
		}
	}

	/// <summary>field == value and field != value build predicates, not bools.</summary>
	public partial class EntityField
	{
		public static FieldCompareValuePredicate operator ==(EntityField field, object value)
		{
			return new FieldCompareValuePredicate(field, ComparisonOperator.Equal, value);
		}

		public static FieldCompareValuePredicate operator !=(EntityField field, object value)
		{
			return new FieldCompareValuePredicate(field, ComparisonOperator.NotEqual, value);
		}
	}

	public partial class EntityField2
	{
		public static FieldCompareValuePredicate operator ==(EntityField2 field, object value)
		{
			return new FieldCompareValuePredicate(field, null, ComparisonOperator.Equal, value);
		}

		public static FieldCompareValuePredicate operator !=(EntityField2 field, object value)
		{
			return new FieldCompareValuePredicate(field, null, ComparisonOperator.NotEqual, value);
		}
	}
}
