// Stand-in for the ORM runtime, written from this code's callers (not the product's source).
// Views of both templates over a collection: the entities of the collection that pass the Filter,
// in the order of the Sorter, both applied in memory. A view follows its collection: removed
// entities leave it, added ones are appended, or, with ReapplyFilterAndSorter, the view applies
// filter and sorter anew whenever it is read (so changes to the entities' fields count as well).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

namespace SD.LLBLGen.Pro.ORMSupportClasses
{
	/// <summary>What a view does after its collection or its entities change.</summary>
	public enum PostCollectionChangeAction { NoAction, ReapplyFilterAndSorter }

	/// <summary>A view of the self-servicing template.</summary>
	public partial interface IEntityView : IEnumerable
	{
		IEntityCollection RelatedCollection { get; }
		ISortExpression Sorter { get; set; }
		IPredicate Filter { get; set; }
		PostCollectionChangeAction DataChangeAction { get; set; }
		int IndexOf(IEntity entity);
		int Count { get; }
		IEntity this[int index] { get; }
		/// <summary>A new collection, not tied to the view, holding the view's entities.</summary>
		IEntityCollection ToEntityCollection();
		void CreateProjection(List<IEntityPropertyProjector> projectors, DataTable destination);
	}

	/// <summary>A view of the adapter template.</summary>
	public partial interface IEntityView2 : IEnumerable
	{
		IEntityCollection2 RelatedCollection { get; }
		ISortExpression Sorter { get; set; }
		IPredicate Filter { get; set; }
		PostCollectionChangeAction DataChangeAction { get; set; }
		int IndexOf(IEntity2 entity);
		int Count { get; }
		IEntity2 this[int index] { get; }
		/// <summary>A new collection, not tied to the view, holding the view's entities.</summary>
		IEntityCollection2 ToEntityCollection();
		void CreateProjection(List<IEntityPropertyProjector> projectors, DataTable destination);
	}

	/// <summary>What both view classes share: the view's entity list, kept in step with the collection,
	/// its filter, sorter and change action, and reading it.</summary>
	public abstract partial class EntityViewBase<TEntity> : IEnumerable<TEntity>
		where TEntity : class, IEntityCore
	{
		private readonly CollectionCore<TEntity> _collection;
		private List<TEntity> _items;
		private ISortExpression _sorter;
		private IPredicate _filter;
		private PostCollectionChangeAction _dataChangeAction;

		protected EntityViewBase(CollectionCore<TEntity> collection)
		{
			_collection = collection;
			_items = new List<TEntity>(collection);
			collection.EntityAdded += OnEntityAdded;
			collection.EntityRemoved += OnEntityRemoved;
			collection.Cleared += OnCleared;
		}

		internal CollectionCore<TEntity> Collection { get { return _collection; } }

		public ISortExpression Sorter
		{
			get { return _sorter; }
			set { _sorter = value; Apply(); }
		}

		public IPredicate Filter
		{
			get { return _filter; }
			set { _filter = value; Apply(); }
		}

		public PostCollectionChangeAction DataChangeAction
		{
			get { return _dataChangeAction; }
			set { _dataChangeAction = value; }
		}

		public int Count { get { return Items.Count; } }
		public TEntity this[int index] { get { return Items[index]; } }

		/// <summary>The entities in view order.</summary>
		internal List<TEntity> Items
		{
			get
			{
				if(_dataChangeAction == PostCollectionChangeAction.ReapplyFilterAndSorter)
				{
					Apply();
				}
				return _items;
			}
		}

		private void Apply()
		{
			List<TEntity> items = new List<TEntity>();
			foreach(TEntity entity in _collection)
			{
				if(_filter == null || StoreQuery.Matches(_filter, entity))
				{
					items.Add(entity);
				}
			}
			_items = StoreQuery.Sort(items, _sorter);
		}

		private void OnEntityAdded(object sender, CollectionChangedEventArgs e)
		{
			_items.Add((TEntity)e.InvolvedEntity);
		}

		private void OnEntityRemoved(object sender, CollectionChangedEventArgs e)
		{
			_items.Remove((TEntity)e.InvolvedEntity);
		}

		private void OnCleared(object sender, EventArgs e)
		{
			_items.Clear();
		}

		public void CreateProjection(List<IEntityPropertyProjector> projectors, DataTable destination)
		{
			EntityPropertyProjector.Project(Items, projectors, destination);
		}

		public IEnumerator<TEntity> GetEnumerator()
		{
			// A snapshot: callers may change the entities (and so the order) while enumerating.
			return new List<TEntity>(Items).GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	/// <summary>A view over a self-servicing collection.</summary>
	public partial class EntityView<TEntity> : EntityViewBase<TEntity>, IEntityView
		where TEntity : EntityBase
	{
		public EntityView(EntityCollectionBase<TEntity> relatedCollection) : base(relatedCollection)
		{
		}

		public IEntityCollection RelatedCollection { get { return (IEntityCollection)Collection; } }
		IEntity IEntityView.this[int index] { get { return this[index]; } }

		public int IndexOf(IEntity entity)
		{
			return Items.IndexOf(entity as TEntity);
		}

		public IEntityCollection ToEntityCollection()
		{
			IEntityCollection toReturn = RelatedCollection.EntityFactoryToUse.CreateEntityCollection();
			foreach(TEntity entity in Items)
			{
				toReturn.Add(entity);
			}
			return toReturn;
		}
	}

	/// <summary>A view over an adapter-template collection.</summary>
	public partial class EntityView2<TEntity> : EntityViewBase<TEntity>, IEntityView2
		where TEntity : EntityBase2
	{
		public EntityView2(EntityCollectionBase2<TEntity> relatedCollection) : base(relatedCollection)
		{
		}

		public IEntityCollection2 RelatedCollection { get { return (IEntityCollection2)Collection; } }
		IEntity2 IEntityView2.this[int index] { get { return this[index]; } }

		public int IndexOf(IEntity2 entity)
		{
			return Items.IndexOf(entity as TEntity);
		}

		/// <summary>The new collection comes from the related collection's factory, or, without one,
		/// is a new instance of the related collection's own type.</summary>
		public IEntityCollection2 ToEntityCollection()
		{
			IEntityCollection2 related = RelatedCollection;
			IEntityCollection2 toReturn = related.EntityFactoryToUse != null
				? related.EntityFactoryToUse.CreateEntityCollection()
				: (IEntityCollection2)Activator.CreateInstance(related.GetType());
			foreach(TEntity entity in Items)
			{
				toReturn.Add(entity);
			}
			return toReturn;
		}
	}
}
