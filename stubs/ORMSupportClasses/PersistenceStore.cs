// Stand-in for the ORM runtime's database, written from this code's callers (not the product's
// source). One in-memory store shared by every adapter, transaction and self-servicing entity of the
// process: it holds a copy of each saved entity (a row), found again by entity type and primary key.
// Reads hand out new copies, marked fetched (not new, not dirty). A write made inside a transaction
// is journalled so that a rollback undoes it. Filters and sorts run in memory through StoreQuery.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace SD.LLBLGen.Pro.ORMSupportClasses
{
	/// <summary>The undo journal of one transaction on the store.</summary>
	internal sealed class StoreTransaction
	{
		private readonly List<Action> _undo = new List<Action>();

		internal void Record(Action undo)
		{
			_undo.Add(undo);
		}

		internal void Commit()
		{
			_undo.Clear();
		}

		/// <summary>Undoes the journalled writes, last first.</summary>
		internal void Rollback()
		{
			lock(InMemoryStore.SyncRoot)
			{
				for(int i = _undo.Count - 1; i >= 0; i--)
				{
					_undo[i]();
				}
			}
			_undo.Clear();
		}
	}

	/// <summary>The rows of the in-memory database.</summary>
	internal static partial class InMemoryStore
	{
		internal static readonly object SyncRoot = new object();
		private static readonly List<IEntityCore> _rows = new List<IEntityCore>();
		private static long _lastIdentity;

		/// <summary>The stored rows of the type (or a subtype) that pass the filter (null: all).</summary>
		internal static List<IEntityCore> Select(Type entityType, IPredicate filter)
		{
			List<IEntityCore> toReturn = new List<IEntityCore>();
			lock(SyncRoot)
			{
				foreach(IEntityCore row in _rows)
				{
					if(entityType.IsInstanceOfType(row) && (filter == null || StoreQuery.Matches(filter, row)))
					{
						toReturn.Add(row);
					}
				}
			}
			return toReturn;
		}

		/// <summary>The stored rows whose class name is the given entity name.</summary>
		internal static List<IEntityCore> SelectByName(string entityName)
		{
			List<IEntityCore> toReturn = new List<IEntityCore>();
			lock(SyncRoot)
			{
				foreach(IEntityCore row in _rows)
				{
					if(row.GetType().Name == entityName)
					{
						toReturn.Add(row);
					}
				}
			}
			return toReturn;
		}

		/// <summary>Inserts a new entity or updates the row of a fetched one, then marks the entity
		/// saved. A new entity whose single integer key is unset gets the next identity value. False
		/// when the row to update is not there.</summary>
		internal static bool Save(IEntityCore entity, bool refetch, StoreTransaction transaction)
		{
			if(!entity.IsNew && !entity.IsDirty)
			{
				return true;
			}
			lock(SyncRoot)
			{
				if(entity.IsNew)
				{
					AssignIdentity(entity);
					if(Find(entity) != null)
					{
						throw new InvalidOperationException("An entity " + entity.GetType().Name + " with this primary key is stored already.");
					}
					IEntityCore row = CopyOf(entity);
					_rows.Add(row);
					if(transaction != null)
					{
						transaction.Record(() => _rows.Remove(row));
					}
				}
				else
				{
					IEntityCore old = Find(entity);
					if(old == null)
					{
						return false;
					}
					int index = _rows.IndexOf(old);
					_rows[index] = CopyOf(entity);
					if(transaction != null)
					{
						transaction.Record(() => _rows[_rows.IndexOf(_rows.Find(r => SamePrimaryKey(r, old)))] = old);
					}
				}
			}
			MarkFetched(entity, refetch ? EntityState.Fetched : EntityState.OutOfSync);
			return true;
		}

		/// <summary>Removes the entity's row; false when there is none.</summary>
		internal static bool Delete(IEntityCore entity, StoreTransaction transaction)
		{
			lock(SyncRoot)
			{
				IEntityCore old = Find(entity);
				if(old == null)
				{
					return false;
				}
				int index = _rows.IndexOf(old);
				_rows.RemoveAt(index);
				if(transaction != null)
				{
					transaction.Record(() => _rows.Insert(Math.Min(index, _rows.Count), old));
				}
			}
			SetState(entity, EntityState.Deleted);
			return true;
		}

		/// <summary>Fills the entity in place from its stored row; false when there is none.</summary>
		internal static bool Refetch(IEntityCore entity)
		{
			IEntityCore row;
			lock(SyncRoot)
			{
				row = Find(entity);
			}
			if(row == null)
			{
				return false;
			}
			CopyValues(row, entity);
			MarkFetched(entity, EntityState.Fetched);
			return true;
		}

		/// <summary>A new entity of the same type holding the source's values, marked fetched.</summary>
		internal static IEntityCore CopyOf(IEntityCore source)
		{
			IEntityCore copy = source is IEntity2 ? (IEntityCore)((IEntity2)source).GetEntityFactory().Create() : ((IEntity)source).GetEntityFactory().Create();
			CopyValues(source, copy);
			MarkFetched(copy, EntityState.Fetched);
			return copy;
		}

		private static void CopyValues(IEntityCore source, IEntityCore target)
		{
			foreach(IEntityFieldCore field in source.Fields)
			{
				object value = field.CurrentValue;
				target.GetFieldByName(field.Name).ForcedCurrentValueWrite(value, value);
			}
		}

		/// <summary>Saved values become the database values; the entity is no longer new or dirty.</summary>
		private static void MarkFetched(IEntityCore entity, EntityState state)
		{
			foreach(IEntityFieldCore field in entity.Fields)
			{
				object value = field.CurrentValue;
				field.ForcedCurrentValueWrite(value, value);
				field.IsChanged = false;
			}
			entity.IsNew = false;
			entity.IsDirty = false;
			SetState(entity, state);
		}

		private static void SetState(IEntityCore entity, EntityState state)
		{
			entity.Fields.State = state;
		}

		/// <summary>The entity's fields flagged as primary key, in field order; both entity base classes
		/// answer PrimaryKeyFields with it.</summary>
		internal static List<IEntityFieldCore> PrimaryKeyFieldsOf(IEntityCore entity)
		{
			List<IEntityFieldCore> toReturn = new List<IEntityFieldCore>();
			foreach(IEntityFieldCore field in entity.Fields)
			{
				if(field.IsPrimaryKey)
				{
					toReturn.Add(field);
				}
			}
			return toReturn;
		}

		private static IEntityCore Find(IEntityCore entity)
		{
			return _rows.Find(row => SamePrimaryKey(row, entity));
		}

		private static bool SamePrimaryKey(IEntityCore row, IEntityCore entity)
		{
			if(row.GetType() != entity.GetType())
			{
				return false;
			}
			List<IEntityFieldCore> keys = PrimaryKeyFieldsOf(entity);
			foreach(IEntityFieldCore key in keys)
			{
				if(!Object.Equals(row.GetFieldByName(key.Name).CurrentValue, key.CurrentValue))
				{
					return false;
				}
			}
			return keys.Count > 0;
		}

		/// <summary>Plays the database's identity column: a single int/long/short key that is null or
		/// 0 gets the next number, set through the entity so that it raises its change.</summary>
		private static void AssignIdentity(IEntityCore entity)
		{
			List<IEntityFieldCore> keys = PrimaryKeyFieldsOf(entity);
			if(keys.Count != 1)
			{
				return;
			}
			IEntityFieldCore key = keys[0];
			Type type = Nullable.GetUnderlyingType(key.DataType) ?? key.DataType;
			if((type == typeof(int) || type == typeof(long) || type == typeof(short))
				&& (key.CurrentValue == null || Convert.ToInt64(key.CurrentValue) == 0))
			{
				foreach(IEntityCore row in _rows)
				{
					if(row.GetType() == entity.GetType())
					{
						_lastIdentity = Math.Max(_lastIdentity, Convert.ToInt64(row.GetFieldByName(key.Name).CurrentValue));
					}
				}
				_lastIdentity++;
				entity.SetNewFieldValue(key.Name, Convert.ChangeType(_lastIdentity, type));
			}
		}

		/// <summary>Saves the entity and, with recurse, the entities it refers to (first, so that its
		/// foreign keys can take their keys) and the entities in its related collections (after); see
		/// PersistenceRelations.cs. done holds the entities already handled.</summary>
		internal static bool SaveGraph(IEntityCore entity, bool refetch, bool recurse, StoreTransaction transaction, HashSet<IEntityCore> done)
		{
			if(!done.Add(entity))
			{
				return true;
			}
			if(recurse)
			{
				SaveParents(entity, refetch, transaction, done);
			}
			bool toReturn = Save(entity, refetch, transaction);
			if(recurse)
			{
				SaveChildren(entity, refetch, transaction, done);
			}
			return toReturn;
		}

		static partial void SaveParents(IEntityCore entity, bool refetch, StoreTransaction transaction, HashSet<IEntityCore> done);
		static partial void SaveChildren(IEntityCore entity, bool refetch, StoreTransaction transaction, HashSet<IEntityCore> done);
	}

	/// <summary>The predicate stand-in's in-memory evaluation (InMemoryQuery) as the store uses it:
	/// a FieldCompareSetPredicate selects from the stored entities of its set field's entity, and on a
	/// joined row each field is read from the row's entity of its ContainingObjectName.</summary>
	internal static partial class StoreQuery
	{
		internal static bool Matches(IPredicate filter, IEntityCore entity)
		{
			return InMemoryQuery.Matches(filter, entity, null, SetSource);
		}

		internal static bool Matches(IPredicate filter, JoinedRow row)
		{
			return InMemoryQuery.Matches(filter, row.Start, row.ValueOf, SetSource);
		}

		private static IEnumerable<IEntityCore> SetSource(IEntityFieldCore setField)
		{
			return InMemoryStore.SelectByName(setField.ContainingObjectName);
		}

		/// <summary>The entities in the sorter's order (stable); without a sorter the order is kept.</summary>
		internal static List<TEntity> Sort<TEntity>(List<TEntity> entities, ISortExpression sorter)
			where TEntity : class, IEntityCore
		{
			return InMemoryQuery.Sort(entities, sorter);
		}

		/// <summary>Joined rows in the sorter's order (stable), each sort field read from the row.</summary>
		internal static List<JoinedRow> SortRows(List<JoinedRow> rows, ISortExpression sorter)
		{
			if(sorter == null)
			{
				return rows;
			}
			List<JoinedRow> toReturn = new List<JoinedRow>(rows);
			List<KeyValuePair<int, JoinedRow>> indexed = new List<KeyValuePair<int, JoinedRow>>();
			for(int i = 0; i < toReturn.Count; i++)
			{
				indexed.Add(new KeyValuePair<int, JoinedRow>(i, toReturn[i]));
			}
			indexed.Sort((a, b) =>
			{
				foreach(ISortClause clause in sorter)
				{
					int result = InMemoryQuery.CompareValues(a.Value.ValueOf(clause.FieldToSortCore), b.Value.ValueOf(clause.FieldToSortCore));
					if(result != 0)
					{
						return clause.SortOperatorToUse == SortOperator.Descending ? -result : result;
					}
				}
				return a.Key.CompareTo(b.Key);
			});
			toReturn.Clear();
			foreach(KeyValuePair<int, JoinedRow> pair in indexed)
			{
				toReturn.Add(pair.Value);
			}
			return toReturn;
		}
	}
}
