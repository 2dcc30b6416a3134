// Stand-in for the ORM runtime, written from this code's callers (not the product's source).
// Collections: CollectionCore<TEntity>, the list of entities shared by both templates (a set: the
// same instance is held once), and the adapter-template EntityCollectionBase2<TEntity> over it,
// which knows the factory of its entities and survives a serialization round trip.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;

namespace SD.LLBLGen.Pro.ORMSupportClasses
{
	public partial interface IEntityCollectionCore : IList
	{
	}

	public partial interface IEntityCollection2 : IEntityCollectionCore
	{
		IEntityFactory2 EntityFactoryToUse { get; set; }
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

		/// <summary>Seam for the collection events: another part of this class may implement it.</summary>
		partial void OnEntityAdded(TEntity entity);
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
