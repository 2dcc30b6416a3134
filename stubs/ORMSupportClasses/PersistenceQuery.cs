// Stand-in for the ORM runtime's queries, written from this code's callers (not the product's
// source). Queries on the in-memory store: a bucket's relations join the stored rows (inner joins,
// matching foreign key to primary key values), its predicate filters the joined rows, and typed
// lists / views / dynamic lists take one value per field from the joined row.
using System;
using System.Collections.Generic;
using System.Data;

namespace SD.LLBLGen.Pro.ORMSupportClasses
{
	/// <summary>Rows of the store joined over relations: entity class name to entity.</summary>
	internal sealed class JoinedRow : Dictionary<string, IEntityCore>
	{
		internal JoinedRow(IEntityCore start) { this[start.GetType().Name] = start; Start = start; }
		internal JoinedRow(JoinedRow other) : base(other) { Start = other.Start; }
		internal IEntityCore Start { get; private set; }

		/// <summary>The field's value, read from the row's entity of the field's ContainingObjectName
		/// (the start entity when the row has none).</summary>
		internal object ValueOf(IEntityFieldCore field)
		{
			IEntityCore entity;
			if(!TryGetValue(field.ContainingObjectName ?? "", out entity))
			{
				entity = Start;
			}
			return entity.GetFieldByName(field.Name).CurrentValue;
		}
	}

	internal static partial class StoreQuery
	{
		/// <summary>The stored rows of the type that, joined over the bucket's relations, pass its
		/// predicate; each row once, in store order.</summary>
		internal static List<IEntityCore> SelectRows(Type entityType, IRelationPredicateBucket bucket)
		{
			return bucket == null ? SelectRows(entityType, null, null) : SelectRows(entityType, bucket.PredicateExpression, bucket.Relations);
		}

		internal static List<IEntityCore> SelectRows(Type entityType, IPredicate filter, IRelationCollection relations)
		{
			List<IEntityCore> toReturn = new List<IEntityCore>();
			foreach(JoinedRow row in Join(InMemoryStore.Select(entityType, null), filter, relations))
			{
				if(!toReturn.Contains(row.Start))
				{
					toReturn.Add(row.Start);
				}
			}
			return toReturn;
		}

		internal static List<JoinedRow> Join(List<IEntityCore> startRows, IRelationPredicateBucket bucket)
		{
			return bucket == null ? Join(startRows, null, null) : Join(startRows, bucket.PredicateExpression, bucket.Relations);
		}

		/// <summary>The start rows joined over the relations (null: none), filtered by the predicate.</summary>
		internal static List<JoinedRow> Join(List<IEntityCore> startRows, IPredicate filter, IRelationCollection relations)
		{
			List<JoinedRow> rows = new List<JoinedRow>();
			foreach(IEntityCore start in startRows)
			{
				rows.Add(new JoinedRow(start));
			}
			if(relations != null)
			{
				foreach(IEntityRelation relation in relations)
				{
					JoinOver(ref rows, relation);
				}
			}
			List<JoinedRow> toReturn = new List<JoinedRow>();
			foreach(JoinedRow row in rows)
			{
				if(filter == null || Matches(filter, row))
				{
					toReturn.Add(row);
				}
			}
			return toReturn;
		}

		/// <summary>Inner join of the rows over the relation, in PersistenceRelations.cs.</summary>
		static partial void JoinOver(ref List<JoinedRow> rows, IEntityRelation relation);

		/// <summary>At most max items (0: all), then page pageNumber (from 1) of pageSize items
		/// (0 and 0: no paging).</summary>
		internal static List<T> Limit<T>(List<T> items, int maxNumberOfItems, int pageNumber, int pageSize)
		{
			List<T> toReturn = items;
			if(maxNumberOfItems > 0 && toReturn.Count > maxNumberOfItems)
			{
				toReturn = toReturn.GetRange(0, maxNumberOfItems);
			}
			if(pageSize > 0 && pageNumber > 0)
			{
				int first = (pageNumber - 1) * pageSize;
				toReturn = first >= toReturn.Count ? new List<T>() : toReturn.GetRange(first, Math.Min(pageSize, toReturn.Count - first));
			}
			return toReturn;
		}
	}

	/// <summary>Typed lists, typed views and dynamic lists: one value per field of each joined row.</summary>
	internal static class TypedListQuery
	{
		/// <summary>The joined rows for the fields (the first field's entity starts the join), filtered,
		/// sorted and, unless duplicates are allowed, with equal rows once.</summary>
		internal static List<object[]> Rows(IEntityFields2 fields, IRelationPredicateBucket bucket, ISortExpression sorter, bool allowDuplicates)
		{
			List<JoinedRow> joined = StoreQuery.Join(InMemoryStore.SelectByName(fields[0].ContainingObjectName), bucket);
			joined = StoreQuery.SortRows(joined, sorter);
			List<object[]> toReturn = new List<object[]>();
			foreach(JoinedRow row in joined)
			{
				object[] values = new object[fields.Count];
				for(int i = 0; i < fields.Count; i++)
				{
					IEntityCore entity;
					if(row.TryGetValue(fields[i].ContainingObjectName, out entity))
					{
						values[i] = entity.GetFieldByName(fields[i].Name).CurrentValue;
					}
				}
				if(allowDuplicates || !toReturn.Exists(r => SameValues(r, values)))
				{
					toReturn.Add(values);
				}
			}
			return toReturn;
		}

		private static bool SameValues(object[] a, object[] b)
		{
			for(int i = 0; i < a.Length; i++)
			{
				if(!Object.Equals(a[i], b[i]))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>Adds the rows; a column missing in the table is added, named after the field and
		/// typed by its DataType. Nulls go in as DBNull.</summary>
		internal static void Fill(IEntityFields2 fields, DataTable table, List<object[]> rows)
		{
			for(int i = 0; i < fields.Count; i++)
			{
				if(!table.Columns.Contains(fields[i].Name))
				{
					table.Columns.Add(fields[i].Name, Nullable.GetUnderlyingType(fields[i].DataType) ?? fields[i].DataType);
				}
			}
			foreach(object[] values in rows)
			{
				DataRow row = table.NewRow();
				for(int i = 0; i < fields.Count; i++)
				{
					row[fields[i].Name] = values[i] ?? DBNull.Value;
				}
				table.Rows.Add(row);
			}
		}
	}
}
