// Stand-in for the ORM runtime's adapter, written from this code's callers (not the product's
// source). DataAccessAdapterBase works on the in-memory store that every adapter instance shares
// (see PersistenceStore.cs): saves and deletes write to it (inside the adapter's transaction when one
// was started, so Rollback undoes them), fetches read copies from it, filtered, sorted, limited and
// paged in memory. The connection members only keep the adapter's state: there is no connection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Reflection;

namespace SD.LLBLGen.Pro.ORMSupportClasses
{
	public partial interface IDataAccessAdapter : IDisposable
	{
		bool KeepConnectionOpen { get; set; }
		void OpenConnection();
		void CloseConnection();
		void StartTransaction(IsolationLevel isolationLevelToUse, string name);
		void Commit();
		void Rollback();
		bool SaveEntity(IEntity2 entityToSave, bool refetchAfterSave, bool recurse);
		bool DeleteEntity(IEntity2 entityToDelete);
		int DeleteEntityCollection(IEntityCollection2 collectionToDelete);
		bool FetchEntity(IEntity2 entityToFetch, IPrefetchPath2 prefetchPath);
		void FetchEntityCollection(IEntityCollection2 collectionToFill, IRelationPredicateBucket filterBucket, int maxNumberOfItemsToReturn, ISortExpression sortClauses, IPrefetchPath2 prefetchPath);
		void FetchEntityCollection(IEntityCollection2 collectionToFill, IRelationPredicateBucket filterBucket, int maxNumberOfItemsToReturn, ISortExpression sortClauses, IPrefetchPath2 prefetchPath, ExcludeIncludeFieldsList excludedIncludedFields, int pageNumber, int pageSize);
		int GetDbCount(IEntityCollection2 collection, IRelationPredicateBucket filter);
		int GetDbCount(IEntityFields2 fields, IRelationPredicateBucket filter);
		void FetchTypedList(IEntityFields2 fieldCollectionToFetch, DataTable dataTableToFill, IRelationPredicateBucket filterBucket, int maxNumberOfItemsToReturn, ISortExpression sortClauses, bool allowDuplicates);
		void FetchTypedList(IEntityFields2 fieldCollectionToFetch, DataTable dataTableToFill, IRelationPredicateBucket filterBucket, int maxNumberOfItemsToReturn, ISortExpression sortClauses, bool allowDuplicates, IGroupByCollection groupByClause, int pageNumber, int pageSize);
		void FetchTypedView(IEntityFields2 fieldCollectionToFetch, DataTable dataTableToFill, IRelationPredicateBucket filterBucket, int maxNumberOfItemsToReturn, ISortExpression sortClauses, bool allowDuplicates, IGroupByCollection groupByClause, int pageNumber, int pageSize);
	}

	/// <summary>The adapter over the shared in-memory store.</summary>
	public partial class DataAccessAdapterBase : IDataAccessAdapter
	{
		private bool _keepConnectionOpen;
		private bool _connectionOpen;
		private StoreTransaction _transaction;

		public DataAccessAdapterBase() { }

		public bool KeepConnectionOpen
		{
			get { return _keepConnectionOpen; }
			set { _keepConnectionOpen = value; }
		}

		public bool IsConnectionOpen { get { return _connectionOpen; } }

		public bool IsTransactionInProgress { get { return _transaction != null; } }

		internal StoreTransaction Transaction { get { return _transaction; } }

		public void OpenConnection()
		{
			_connectionOpen = true;
		}

		/// <summary>Closes the connection unless a transaction is still running on it.</summary>
		public void CloseConnection()
		{
			if(_transaction == null)
			{
				_connectionOpen = false;
			}
		}

		public void StartTransaction(IsolationLevel isolationLevelToUse, string name)
		{
			if(_transaction != null)
			{
				throw new InvalidOperationException("A transaction is already in progress on this adapter.");
			}
			OpenConnection();
			_transaction = new StoreTransaction();
		}

		/// <summary>Keeps what the transaction wrote; without a transaction there is nothing to do.</summary>
		public void Commit()
		{
			if(_transaction != null)
			{
				_transaction.Commit();
				EndTransaction();
			}
		}

		/// <summary>Undoes what the transaction wrote.</summary>
		public void Rollback()
		{
			if(_transaction != null)
			{
				_transaction.Rollback();
				EndTransaction();
			}
		}

		private void EndTransaction()
		{
			_transaction = null;
			if(!_keepConnectionOpen)
			{
				CloseConnection();
			}
		}

		/// <summary>A transaction still running is rolled back.</summary>
		public void Dispose()
		{
			Rollback();
			CloseConnection();
		}

		public bool SaveEntity(IEntity2 entityToSave, bool refetchAfterSave, bool recurse)
		{
			return InMemoryStore.SaveGraph(entityToSave, refetchAfterSave, recurse, _transaction, new HashSet<IEntityCore>(ReferenceEqualityComparer.Instance));
		}

		public bool DeleteEntity(IEntity2 entityToDelete)
		{
			return InMemoryStore.Delete(entityToDelete, _transaction);
		}

		/// <summary>Deletes the collection's entities from the store; the number deleted.</summary>
		public int DeleteEntityCollection(IEntityCollection2 collectionToDelete)
		{
			int deleted = 0;
			foreach(IEntity2 entity in collectionToDelete)
			{
				if(InMemoryStore.Delete(entity, _transaction))
				{
					deleted++;
				}
			}
			return deleted;
		}

		/// <summary>Deletes the stored entities of the type that the bucket selects.</summary>
		public int DeleteEntitiesDirectly(Type typeOfEntity, IRelationPredicateBucket filterBucket)
		{
			int deleted = 0;
			foreach(IEntityCore row in StoreQuery.SelectRows(typeOfEntity, filterBucket))
			{
				if(InMemoryStore.Delete(row, _transaction))
				{
					deleted++;
				}
			}
			return deleted;
		}

		/// <summary>Fills the entity from the row with its primary key; false when there is none.</summary>
		public bool FetchEntity(IEntity2 entityToFetch, IPrefetchPath2 prefetchPath)
		{
			if(!InMemoryStore.Refetch(entityToFetch))
			{
				return false;
			}
			PrefetchPath2.Fetch(prefetchPath, new IEntityCore[] { entityToFetch });
			return true;
		}

		public void FetchEntityCollection(IEntityCollection2 collectionToFill, IRelationPredicateBucket filterBucket, int maxNumberOfItemsToReturn, ISortExpression sortClauses, IPrefetchPath2 prefetchPath)
		{
			FetchEntityCollection(collectionToFill, filterBucket, maxNumberOfItemsToReturn, sortClauses, prefetchPath, null, 0, 0);
		}

		/// <summary>Adds copies of the matching stored entities to the collection: filtered by the
		/// bucket, sorted, at most maxNumberOfItemsToReturn (0: all), then the page (pageNumber from 1;
		/// 0 and 0: no paging). Excluded fields are fetched all the same.</summary>
		public void FetchEntityCollection(IEntityCollection2 collectionToFill, IRelationPredicateBucket filterBucket, int maxNumberOfItemsToReturn, ISortExpression sortClauses, IPrefetchPath2 prefetchPath, ExcludeIncludeFieldsList excludedIncludedFields, int pageNumber, int pageSize)
		{
			List<IEntityCore> rows = StoreQuery.Sort(StoreQuery.SelectRows(EntityTypeOf(collectionToFill), filterBucket), sortClauses);
			rows = StoreQuery.Limit(rows, maxNumberOfItemsToReturn, pageNumber, pageSize);
			List<IEntityCore> fetched = new List<IEntityCore>();
			foreach(IEntityCore row in rows)
			{
				IEntityCore copy = InMemoryStore.CopyOf(row);
				collectionToFill.Add((IEntity2)copy);
				fetched.Add(copy);
			}
			PrefetchPath2.Fetch(prefetchPath, fetched);
		}

		public int GetDbCount(IEntityCollection2 collection, IRelationPredicateBucket filter)
		{
			return StoreQuery.SelectRows(EntityTypeOf(collection), filter).Count;
		}

		public int GetDbCount(IEntityFields2 fields, IRelationPredicateBucket filter)
		{
			return TypedListQuery.Rows(fields, filter, null, false).Count;
		}

		public void FetchTypedList(IEntityFields2 fieldCollectionToFetch, DataTable dataTableToFill, IRelationPredicateBucket filterBucket, int maxNumberOfItemsToReturn, ISortExpression sortClauses, bool allowDuplicates)
		{
			FetchTypedList(fieldCollectionToFetch, dataTableToFill, filterBucket, maxNumberOfItemsToReturn, sortClauses, allowDuplicates, null, 0, 0);
		}

		/// <summary>One row per match, one column per field (named after the field). The group-by
		/// clause is not applied.</summary>
		public void FetchTypedList(IEntityFields2 fieldCollectionToFetch, DataTable dataTableToFill, IRelationPredicateBucket filterBucket, int maxNumberOfItemsToReturn, ISortExpression sortClauses, bool allowDuplicates, IGroupByCollection groupByClause, int pageNumber, int pageSize)
		{
			List<object[]> rows = TypedListQuery.Rows(fieldCollectionToFetch, filterBucket, sortClauses, allowDuplicates);
			TypedListQuery.Fill(fieldCollectionToFetch, dataTableToFill, StoreQuery.Limit(rows, maxNumberOfItemsToReturn, pageNumber, pageSize));
		}

		public void FetchTypedView(IEntityFields2 fieldCollectionToFetch, DataTable dataTableToFill, IRelationPredicateBucket filterBucket, int maxNumberOfItemsToReturn, ISortExpression sortClauses, bool allowDuplicates, IGroupByCollection groupByClause, int pageNumber, int pageSize)
		{
			FetchTypedList(fieldCollectionToFetch, dataTableToFill, filterBucket, maxNumberOfItemsToReturn, sortClauses, allowDuplicates, groupByClause, pageNumber, pageSize);
		}

		/// <summary>The entity type a collection holds: that of its factory's entities, else the type
		/// it is declared on.</summary>
		internal static Type EntityTypeOf(IEntityCollectionCore collection)
		{
			IEntityFactoryCore factory = collection is IEntityCollection2 ? (IEntityFactoryCore)((IEntityCollection2)collection).EntityFactoryToUse : ((IEntityCollection)collection).EntityFactoryToUse;
			if(factory != null)
			{
				return factory.Create().GetType();
			}
			return (Type)collection.GetType().GetProperty("EntityType", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(collection, null);
		}
	}
}
