// Stand-in for the ORM runtime, written from this code's callers (not the product's source).
// Collections: CollectionCore<TEntity>, the list of entities shared by both templates (a set: the
// same instance is held once) that raises EntityAdded / EntityRemoved, moves removed entities into
// a RemovedEntitiesTracker once one is set and finds entities matching a predicate in memory, and
// the adapter-template EntityCollectionBase2<TEntity> over it, which knows the factory of its
// entities, has a live DefaultView and survives a serialization round trip.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;

namespace SD.LLBLGen.Pro.ORMSupportClasses
{
	public partial interface IEntityCollectionCore : IList
	{
		new IEntityCore this[int index] { get; }
		/// <summary>Indexes of the entities for which the predicate holds, evaluated in memory.</summary>
		List<int> FindMatches(IPredicate filter);
		event EventHandler<CollectionChangedEventArgs> EntityAdded;
		event EventHandler<CollectionChangedEventArgs> EntityRemoved;
	}

	public partial interface IEntityCollection2 : IEntityCollectionCore
	{
		IEntityFactory2 EntityFactoryToUse { get; set; }
		new IEntity2 this[int index] { get; }
		int Add(IEntity2 entity);
		bool Remove(IEntity2 entity);
		int IndexOf(IEntity2 entity);
		bool Contains(IEntity2 entity);
		/// <summary>Null until set; entities removed afterwards are added to it.</summary>
		IEntityCollection2 RemovedEntitiesTracker { get; set; }
		IEntityView2 DefaultView { get; }
		IEntityView2 CreateView();
	}

	/// <summary>The entity an Add or Remove was about.</summary>
	public partial class CollectionChangedEventArgs : EventArgs
	{
		private readonly IEntityCore _involvedEntity;

		public CollectionChangedEventArgs(IEntityCore involvedEntity)
		{
			_involvedEntity = involvedEntity;
		}

		public IEntityCore InvolvedEntity { get { return _involvedEntity; } }
	}

	/// <summary>The entities of a collection, each instance at most once.</summary>
	[Serializable]
	public abstract partial class CollectionCore<TEntity> : Collection<TEntity>, IEntityCollectionCore
		where TEntity : class, IEntityCore
	{
		/// <summary>Adding an instance already held leaves the collection as it is.</summary>
		protected override void InsertItem(int index, TEntity item)
		{
			foreach(TEntity held in Items)
			{
				if(Object.ReferenceEquals(held, item))
				{
					return;
				}
			}
			base.InsertItem(index, item);
			OnEntityAdded(item);
		}

		[field: NonSerialized]
		public event EventHandler<CollectionChangedEventArgs> EntityAdded;
		[field: NonSerialized]
		public event EventHandler<CollectionChangedEventArgs> EntityRemoved;
		// Views over this collection hear of a Clear here; Clear raises no EntityRemoved.
		[field: NonSerialized]
		internal event EventHandler Cleared;
		[NonSerialized]
		private IEntityCollectionCore _removedEntitiesTracker;

		/// <summary>Seam for the collection events, implemented below.</summary>
		partial void OnEntityAdded(TEntity entity);

		partial void OnEntityAdded(TEntity entity)
		{
			EventHandler<CollectionChangedEventArgs> handler = EntityAdded;
			if(handler != null)
			{
				handler(this, new CollectionChangedEventArgs(entity));
			}
		}

		/// <summary>Raises EntityRemoved and puts the entity into the tracker when one is set.</summary>
		protected override void RemoveItem(int index)
		{
			TEntity item = this[index];
			base.RemoveItem(index);
			if(_removedEntitiesTracker != null)
			{
				_removedEntitiesTracker.Add(item);
			}
			EventHandler<CollectionChangedEventArgs> handler = EntityRemoved;
			if(handler != null)
			{
				handler(this, new CollectionChangedEventArgs(item));
			}
		}

		protected override void ClearItems()
		{
			base.ClearItems();
			EventHandler handler = Cleared;
			if(handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}

		/// <summary>The tracker as the template-typed RemovedEntitiesTracker properties hand it out.</summary>
		internal IEntityCollectionCore RemovedEntitiesTrackerCore
		{
			get { return _removedEntitiesTracker; }
			set { _removedEntitiesTracker = value; }
		}

		/// <summary>The entity type this collection is typed on.</summary>
		internal Type EntityType { get { return typeof(TEntity); } }

		IEntityCore IEntityCollectionCore.this[int index] { get { return this[index]; } }

		public List<int> FindMatches(IPredicate filter)
		{
			List<int> toReturn = new List<int>();
			for(int i = 0; i < Count; i++)
			{
				if(StoreQuery.Matches(filter, this[i]))
				{
					toReturn.Add(i);
				}
			}
			return toReturn;
		}

		public void AddRange(IEnumerable<TEntity> entities)
		{
			foreach(TEntity entity in entities)
			{
				Add(entity);
			}
		}
	}

	/// <summary>Base of the generated adapter-template collections.</summary>
	[Serializable]
	public abstract partial class EntityCollectionBase2<TEntity> : CollectionCore<TEntity>, IEntityCollection2, ISerializable, IDeserializationCallback
		where TEntity : EntityBase2, IEntity2
	{
		private IEntityFactory2 _entityFactoryToUse;
		// The items read by the deserialization constructor; the formatter may fill the array only
		// after that constructor ran, so they are added once deserialization is done.
		[NonSerialized]
		private TEntity[] _deserializedItems;

		protected EntityCollectionBase2(IEntityFactory2 entityFactoryToUse)
		{
			_entityFactoryToUse = entityFactoryToUse;
		}

		/// <summary>Pass null for an empty collection.</summary>
		protected EntityCollectionBase2(IList<TEntity> initialContents)
		{
			if(initialContents != null)
			{
				foreach(TEntity entity in initialContents)
				{
					Add(entity);
				}
			}
		}

		protected EntityCollectionBase2(SerializationInfo info, StreamingContext context)
		{
			_entityFactoryToUse = (IEntityFactory2)info.GetValue("_entityFactoryToUse", typeof(object));
			_deserializedItems = (TEntity[])info.GetValue("_items", typeof(TEntity[]));
		}

		void IDeserializationCallback.OnDeserialization(object sender)
		{
			if(_deserializedItems != null)
			{
				foreach(TEntity entity in _deserializedItems)
				{
					Add(entity);
				}
				_deserializedItems = null;
			}
		}

		public IEntityFactory2 EntityFactoryToUse
		{
			get { return _entityFactoryToUse; }
			set { _entityFactoryToUse = value; }
		}

		[NonSerialized]
		private EntityView2<TEntity> _defaultView;

		public IEntityCollection2 RemovedEntitiesTracker
		{
			get { return (IEntityCollection2)RemovedEntitiesTrackerCore; }
			set { RemovedEntitiesTrackerCore = value; }
		}

		/// <summary>The view without filter or sorter, created once; it follows the collection.</summary>
		public IEntityView2 DefaultView
		{
			get { return _defaultView ?? (_defaultView = new EntityView2<TEntity>(this)); }
		}

		public IEntityView2 CreateView()
		{
			return new EntityView2<TEntity>(this);
		}

		IEntity2 IEntityCollection2.this[int index] { get { return this[index]; } }
		int IEntityCollection2.Add(IEntity2 entity) { return ((IList)this).Add(entity); }
		bool IEntityCollection2.Remove(IEntity2 entity) { return Remove((TEntity)entity); }
		int IEntityCollection2.IndexOf(IEntity2 entity) { return ((IList)this).IndexOf(entity); }
		bool IEntityCollection2.Contains(IEntity2 entity) { return ((IList)this).Contains(entity); }

		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			TEntity[] items = new TEntity[Count];
			CopyTo(items, 0);
			info.AddValue("_entityFactoryToUse", _entityFactoryToUse);
			info.AddValue("_items", items);
		}
	}

	/// <summary>A collection typed on the entity base class, for entities of any type.</summary>
	[Serializable]
	public abstract partial class EntityCollectionNonGeneric : EntityCollectionBase2<EntityBase2>
	{
		protected EntityCollectionNonGeneric() : base((IEntityFactory2)null) { }

		protected EntityCollectionNonGeneric(IEntityFactory2 entityFactoryToUse) : base(entityFactoryToUse) { }

		protected EntityCollectionNonGeneric(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}
}
