// Stand-in for the ORM runtime, written from this code's callers (not the product's source).
// In-memory evaluation of predicates and sort expressions, for the views, the collections' FindMatches
// and the in-memory adapter's fetches:
//   InMemoryQuery.Matches(predicate, entity)            does the entity pass? (null predicate: yes)
//   InMemoryQuery.Matches(predicate, entity, valueOf, setSource)
//       valueOf (may be null: read from entity) gives the value of a predicate's field for the row being
//       tested, e.g. from a joined row; setSource gives the stored entities a FieldCompareSetPredicate's
//       set field selects from (its argument is that set field; null when there are none).
//   InMemoryQuery.Sort(list, sortExpression)            the list stably ordered (null sorter: the list itself)
//   InMemoryQuery.Compare(x, y, sortExpression)         order of two entities by the sort clauses
//   InMemoryQuery.CompareValues(x, y) / AreEqual(x, y)  the value semantics used by all of the above
// Values: a field's value is read by field Name from the entity (GetFieldByName(..).CurrentValue);
// DBNull counts as null. Nulls sort first. Numbers of any type compare by value, strings ignore case
// (as a case-insensitive database collation), values of other types are converted to the left
// value's type and compared through IComparable.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace SD.LLBLGen.Pro.ORMSupportClasses
{
	public static partial class InMemoryQuery
	{
		public static bool Matches(IPredicate filter, IEntityCore entity)
		{
			return Matches(filter, entity, null, null);
		}

		public static bool Matches(IPredicate filter, IEntityCore entity, Func<IEntityFieldCore, object> valueOf, Func<IEntityFieldCore, IEnumerable<IEntityCore>> setSource)
		{
			return filter == null || ((Predicate)filter).Interpret(new QueryRow(entity, valueOf, setSource));
		}

		public static List<TEntity> Sort<TEntity>(List<TEntity> items, ISortExpression sorter)
			where TEntity : class, IEntityCore
		{
			if(sorter == null)
			{
				return items;
			}
			return items.OrderBy(e => e, Comparer<TEntity>.Create((x, y) => Compare(x, y, sorter))).ToList();
		}

		public static int Compare(IEntityCore x, IEntityCore y, ISortExpression sorter)
		{
			foreach(ISortClause clause in sorter)
			{
				int result = CompareValues(QueryRow.ValueOf(x, clause.FieldToSortCore), QueryRow.ValueOf(y, clause.FieldToSortCore));
				if(result != 0)
				{
					return (clause.SortOperatorToUse == SortOperator.Descending) ? -result : result;
				}
			}
			return 0;
		}

		/// <summary>Orders two values; null (or DBNull) before any other value.</summary>
		public static int CompareValues(object x, object y)
		{
			x = (x == DBNull.Value) ? null : x;
			y = (y == DBNull.Value) ? null : y;
			if(x == null || y == null)
			{
				return (x == null ? 0 : 1) - (y == null ? 0 : 1);
			}
			if(x is string && y is string)
			{
				return String.Compare((string)x, (string)y, CultureInfo.InvariantCulture, CompareOptions.IgnoreCase);
			}
			if(IsNumber(x) && IsNumber(y))
			{
				if(x is double || x is float || y is double || y is float)
				{
					return Convert.ToDouble(x).CompareTo(Convert.ToDouble(y));
				}
				return Convert.ToDecimal(x).CompareTo(Convert.ToDecimal(y));
			}
			IComparable comparable = x as IComparable;
			if(comparable == null)
			{
				throw new InvalidOperationException(String.Format("Values of type {0} cannot be ordered.", x.GetType()));
			}
			if(y.GetType() != x.GetType())
			{
				y = Convert.ChangeType(y, x.GetType(), CultureInfo.InvariantCulture);
			}
			return comparable.CompareTo(y);
		}

		/// <summary>Equality with the semantics of CompareValues; values that cannot be ordered are equal
		/// when Equals says so.</summary>
		public static bool AreEqual(object x, object y)
		{
			x = (x == DBNull.Value) ? null : x;
			y = (y == DBNull.Value) ? null : y;
			if(x == null || y == null)
			{
				return x == null && y == null;
			}
			if(x.GetType() == y.GetType() && !(x is string))
			{
				return x.Equals(y);
			}
			if(x is IComparable && y is IConvertible)
			{
				return CompareValues(x, y) == 0;
			}
			return x.Equals(y);
		}

		private static bool IsNumber(object value)
		{
			return value is Enum || value is byte || value is sbyte || value is short || value is ushort || value is int || value is uint
				|| value is long || value is ulong || value is float || value is double || value is decimal;
		}

		/// <summary>The words (runs of letters, digits and _) of a text.</summary>
		internal static List<string> Words(string text)
		{
			List<string> words = new List<string>();
			foreach(Match match in Regex.Matches(text, @"\w+"))
			{
				words.Add(match.Value);
			}
			return words;
		}

		/// <summary>Whether the searched words occur in a row in the text's words, case ignored; with
		/// lastIsPrefix the last searched word need only start a word. No searched words match any text
		/// that has a word.</summary>
		internal static bool ContainsWords(List<string> words, List<string> searched, bool lastIsPrefix)
		{
			if(searched.Count == 0)
			{
				return words.Count > 0;
			}
			for(int start = 0; start + searched.Count <= words.Count; start++)
			{
				bool all = true;
				for(int i = 0; all && i < searched.Count; i++)
				{
					string word = words[start + i];
					all = (lastIsPrefix && i == searched.Count - 1)
						? word.StartsWith(searched[i], StringComparison.OrdinalIgnoreCase)
						: word.Equals(searched[i], StringComparison.OrdinalIgnoreCase);
				}
				if(all)
				{
					return true;
				}
			}
			return false;
		}
	}

	/// <summary>The row a predicate is evaluated against: an entity, or values given by the caller.</summary>
	internal sealed class QueryRow
	{
		private readonly IEntityCore _entity;
		private readonly Func<IEntityFieldCore, object> _valueOf;
		private readonly Func<IEntityFieldCore, IEnumerable<IEntityCore>> _setSource;

		internal QueryRow(IEntityCore entity, Func<IEntityFieldCore, object> valueOf, Func<IEntityFieldCore, IEnumerable<IEntityCore>> setSource)
		{
			_entity = entity;
			_valueOf = valueOf;
			_setSource = setSource;
		}

		internal IEntityCore Entity { get { return _entity; } }

		internal Func<IEntityFieldCore, IEnumerable<IEntityCore>> SetSource { get { return _setSource; } }

		/// <summary>The row's value of the field; null for DBNull.</summary>
		internal object ValueOf(IEntityFieldCore field)
		{
			if(_valueOf == null)
			{
				return ValueOf(_entity, field);
			}
			object value = _valueOf(field);
			return (value == DBNull.Value) ? null : value;
		}

		/// <summary>The current value of the entity's field with the same name; null for DBNull.</summary>
		internal static object ValueOf(IEntityCore entity, IEntityFieldCore field)
		{
			IEntityFieldCore held = entity.GetFieldByName(field.Name);
			if(held == null)
			{
				throw new InvalidOperationException(String.Format("Entity {0} has no field {1}.", entity.LLBLGenProEntityName, field.Name));
			}
			object value = held.CurrentValue;
			return (value == DBNull.Value) ? null : value;
		}
	}
}
