// Stand-in for the ORM runtime's units of work, written from this code's callers (not the
// product's source). A unit of work queues saves and deletes and runs them on commit, saves first,
// then deletes in the order they were added, inside one transaction on the in-memory store: the
// adapter's (UnitOfWork2) or the given one (UnitOfWork). When a step throws, the transaction is
// rolled back and the exception passed on.
using System;
using System.Collections.Generic;

namespace SD.LLBLGen.Pro.ORMSupportClasses
{
	/// <summary>The unit of work of the adapter template.</summary>
	public partial class UnitOfWork2
	{
		// Each queued action gets the adapter and returns the number of entities it wrote.
		private readonly List<Func<DataAccessAdapterBase, int>> _saves = new List<Func<DataAccessAdapterBase, int>>();
		private readonly List<Func<DataAccessAdapterBase, int>> _deletes = new List<Func<DataAccessAdapterBase, int>>();

		public UnitOfWork2() { }

		/// <summary>The restriction is not applied: the store has no concurrency checks.</summary>
		public void AddForSave(IEntity2 entityToSave, IPredicateExpression restriction, bool refetch, bool recurse)
		{
			_saves.Add(adapter => adapter.SaveEntity(entityToSave, refetch, recurse) ? 1 : 0);
		}

		public void AddCollectionForSave(IEntityCollection2 collectionToSave)
		{
			AddCollectionForSave(collectionToSave, false, false);
		}

		public void AddCollectionForSave(IEntityCollection2 collectionToSave, bool refetch, bool recurse)
		{
			_saves.Add(adapter =>
			{
				int saved = 0;
				foreach(IEntity2 entity in new List<IEntityCore>(Cast(collectionToSave)))
				{
					if(adapter.SaveEntity(entity, refetch, recurse))
					{
						saved++;
					}
				}
				return saved;
			});
		}

		public void AddForDelete(IEntity2 entityToDelete)
		{
			_deletes.Add(adapter => adapter.DeleteEntity(entityToDelete) ? 1 : 0);
		}

		public void AddCollectionForDelete(IEntityCollection2 collectionToDelete)
		{
			_deletes.Add(adapter => adapter.DeleteEntityCollection(collectionToDelete));
		}

		/// <summary>Deletes, at commit, the stored entities of the type that the bucket selects.</summary>
		public void AddDeleteEntitiesDirectlyCall(Type typeOfEntity, IRelationPredicateBucket filterBucket)
		{
			_deletes.Add(adapter => adapter.DeleteEntitiesDirectly(typeOfEntity, filterBucket));
		}

		/// <summary>Commits the transaction afterwards when it started it itself.</summary>
		public int Commit(IDataAccessAdapter adapterToUse)
		{
			return Commit(adapterToUse, !((DataAccessAdapterBase)adapterToUse).IsTransactionInProgress);
		}

		/// <summary>Runs the queue in the adapter's transaction, starting one if none is running; with
		/// autoCommit that transaction is committed afterwards. The number of entities written.</summary>
		public int Commit(IDataAccessAdapter adapterToUse, bool autoCommit)
		{
			DataAccessAdapterBase adapter = (DataAccessAdapterBase)adapterToUse;
			if(!adapter.IsTransactionInProgress)
			{
				adapter.StartTransaction(System.Data.IsolationLevel.ReadCommitted, "UnitOfWork2");
			}
			int written = 0;
			try
			{
				foreach(Func<DataAccessAdapterBase, int> action in _saves)
				{
					written += action(adapter);
				}
				foreach(Func<DataAccessAdapterBase, int> action in _deletes)
				{
					written += action(adapter);
				}
			}
			catch
			{
				adapter.Rollback();
				throw;
			}
			if(autoCommit)
			{
				adapter.Commit();
			}
			return written;
		}

		internal static IEnumerable<IEntityCore> Cast(System.Collections.IEnumerable items)
		{
			foreach(object item in items)
			{
				yield return (IEntityCore)item;
			}
		}
	}

	/// <summary>The unit of work of the self-servicing template.</summary>
	public partial class UnitOfWork
	{
		private readonly List<Func<StoreTransaction, int>> _saves = new List<Func<StoreTransaction, int>>();
		private readonly List<Func<StoreTransaction, int>> _deletes = new List<Func<StoreTransaction, int>>();

		public UnitOfWork() { }

		public void AddForSave(IEntity entityToSave, bool recurse)
		{
			_saves.Add(journal => EntityBase.SaveInStore(entityToSave, recurse, journal) ? 1 : 0);
		}

		public void AddCollectionForSave(IEntityCollection collectionToSave)
		{
			_saves.Add(journal =>
			{
				int saved = 0;
				foreach(IEntity entity in new List<IEntityCore>(UnitOfWork2.Cast(collectionToSave)))
				{
					if(EntityBase.SaveInStore(entity, false, journal))
					{
						saved++;
					}
				}
				return saved;
			});
		}

		public void AddForDelete(IEntity entityToDelete)
		{
			_deletes.Add(journal => InMemoryStore.Delete(entityToDelete, journal) ? 1 : 0);
		}

		public void AddCollectionForDelete(IEntityCollection collectionToDelete)
		{
			_deletes.Add(journal =>
			{
				int deleted = 0;
				foreach(IEntity entity in collectionToDelete)
				{
					if(InMemoryStore.Delete(entity, journal))
					{
						deleted++;
					}
				}
				return deleted;
			});
		}

		/// <summary>Deletes, at commit, the stored entities of the collection's type for which the
		/// filter holds (over the relations, when given).</summary>
		public void AddDeleteMultiCall(IEntityCollection collectionToUse, IPredicate filter, IRelationCollection relations)
		{
			_deletes.Add(journal =>
			{
				int deleted = 0;
				foreach(IEntityCore row in StoreQuery.SelectRows(DataAccessAdapterBase.EntityTypeOf(collectionToUse), filter, relations))
				{
					if(InMemoryStore.Delete(row, journal))
					{
						deleted++;
					}
				}
				return deleted;
			});
		}

		public int Commit(ITransaction transactionToUse)
		{
			return Commit(transactionToUse, false);
		}

		/// <summary>Runs the queue in the transaction; with autoCommit the transaction is committed
		/// afterwards. The number of entities written.</summary>
		public int Commit(ITransaction transactionToUse, bool autoCommit)
		{
			StoreTransaction journal = ((TransactionBase)transactionToUse).Journal;
			int written = 0;
			try
			{
				foreach(Func<StoreTransaction, int> action in _saves)
				{
					written += action(journal);
				}
				foreach(Func<StoreTransaction, int> action in _deletes)
				{
					written += action(journal);
				}
			}
			catch
			{
				transactionToUse.Rollback();
				throw;
			}
			if(autoCommit)
			{
				transactionToUse.Commit();
			}
			return written;
		}
	}
}
