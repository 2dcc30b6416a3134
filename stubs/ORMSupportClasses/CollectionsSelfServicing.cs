// Stand-in for the ORM runtime, written from this code's callers (not the product's source).
// The self-servicing collection: EntityCollectionBase<TEntity> over CollectionCore<TEntity>, which
// knows the factory of its entities, has a live DefaultView and reads from and deletes in the
// in-memory store itself (GetMulti / DeleteMulti), inside its transaction when it was enlisted in one.
using System;
using System.Collections;
using System.Collections.Generic;

namespace SD.LLBLGen.Pro.ORMSupportClasses
{
	public partial interface IEntityCollection : IEntityCollectionCore
	{
		IEntityFactory EntityFactoryToUse { get; }
		new IEntity this[int index] { get; }
		int Add(IEntity entity);
		bool Remove(IEntity entity);
		int IndexOf(IEntity entity);
		bool Contains(IEntity entity);
		/// <summary>Null until set; entities removed afterwards are added to it.</summary>
		IEntityCollection RemovedEntitiesTracker { get; set; }
		IEntityView DefaultView { get; }
		IEntityView CreateView();
		/// <summary>Replaces the contents with the stored entities the filter selects (null: all).</summary>
		bool GetMulti(IPredicate selectFilter);
		/// <summary>Deletes the contained entities from the store; the number deleted.</summary>
		int DeleteMulti();
	}

	/// <summary>Base of the self-servicing collections.</summary>
	[Serializable]
	public abstract partial class EntityCollectionBase<TEntity> : CollectionCore<TEntity>, IEntityCollection, ITransactionalElement
		where TEntity : EntityBase
	{
		private IEntityFactory _entityFactoryToUse;
		[NonSerialized]
		private EntityView<TEntity> _defaultView;
		[NonSerialized]
		private ITransaction _transaction;

		protected EntityCollectionBase(IEntityFactory entityFactoryToUse)
		{
			_entityFactoryToUse = entityFactoryToUse;
		}

		public IEntityFactory EntityFactoryToUse { get { return _entityFactoryToUse; } }

		public ITransaction Transaction
		{
			get { return _transaction; }
			set { _transaction = value; }
		}

		public IEntityCollection RemovedEntitiesTracker
		{
			get { return (IEntityCollection)RemovedEntitiesTrackerCore; }
			set { RemovedEntitiesTrackerCore = value; }
		}

		/// <summary>The view without filter or sorter, created once; it follows the collection.</summary>
		public IEntityView DefaultView
		{
			get { return _defaultView ?? (_defaultView = new EntityView<TEntity>(this)); }
		}

		public IEntityView CreateView()
		{
			return new EntityView<TEntity>(this);
		}

		public bool GetMulti(IPredicate selectFilter)
		{
			Clear();
			foreach(IEntityCore row in StoreQuery.SelectRows(DataAccessAdapterBase.EntityTypeOf(this), selectFilter, null))
			{
				Add((TEntity)InMemoryStore.CopyOf(row));
			}
			return true;
		}

		public int DeleteMulti()
		{
			int deleted = 0;
			foreach(TEntity entity in this)
			{
				if(InMemoryStore.Delete(entity, TransactionBase.JournalOf(this)))
				{
					deleted++;
				}
			}
			return deleted;
		}

		IEntity IEntityCollection.this[int index] { get { return this[index]; } }
		int IEntityCollection.Add(IEntity entity) { return ((IList)this).Add(entity); }
		bool IEntityCollection.Remove(IEntity entity) { return Remove((TEntity)entity); }
		int IEntityCollection.IndexOf(IEntity entity) { return ((IList)this).IndexOf(entity); }
		bool IEntityCollection.Contains(IEntity entity) { return ((IList)this).Contains(entity); }
	}
}
