/*
 * Gives callers one typed wrapper over an LLBLGen entity view, whether the view is the
 * SelfServicing kind (IEntityView) or the Adapter kind (IEntityView2). The view is stored as a
 * plain object together with a flag that records its kind. Whichever constructor runs sets the
 * flag, and no member changes it afterwards. Every member reads the flag, casts the stored view
 * through EntityView1 or EntityView2, and forwards the call. Sorting, filtering, projection,
 * counting, indexing and enumeration therefore behave as the underlying view does, and the generic
 * members cast their results to TEntity or CollectionCore<TEntity>.
 */
using System;
using System.Collections.Generic;
using SD.LLBLGen.Pro.ORMSupportClasses;
using System.Data;

namespace TorleVio.Framework.LLBLGen.Containers
{
    public class EntityViewContainer<TEntity> : IEntityViewContainer, IEnumerable<TEntity>
		where TEntity : class, IEntityCore
	{
		/// <summary>
		/// Holds either an IEntityView or an IEntityView2, and myViewType says which. The two must
		/// agree, or the casts in EntityView1 and EntityView2 throw.
		/// </summary>
		private object myView;
		private LLBLGenCommon.DataAccessType myViewType;

		public EntityViewContainer(IEntityView argView)
		{
			myView = argView;
			myViewType = LLBLGenCommon.DataAccessType.SelfServicing;
		}

		public EntityViewContainer(IEntityView2 argView)
		{
			myView = argView;
			myViewType = LLBLGenCommon.DataAccessType.Adapter;
		}

		/// <summary>
		/// Takes the collection's DefaultView. The kind comes from the entity type through
		/// LLBLGenCommon.GetDataAccessType, so the collection must implement IEntityCollection for
		/// SelfServicing types and IEntityCollection2 otherwise, or the cast throws.
		/// </summary>
		public EntityViewContainer(CollectionCore<TEntity> argCollection)
		{
			if (LLBLGenCommon.GetDataAccessType(typeof(TEntity)) == LLBLGenCommon.DataAccessType.SelfServicing)
			{
				myView = ((IEntityCollection)argCollection).DefaultView;
				myViewType = LLBLGenCommon.DataAccessType.SelfServicing;
			}
			else
			{
				myView = ((IEntityCollection2)argCollection).DefaultView;
				myViewType = LLBLGenCommon.DataAccessType.Adapter;
			}
		}

		public object EntityView
		{
			get { return myView; }
		}

		/// <summary>
		/// This is a direct cast with no check of myViewType, so reading it on an Adapter-backed
		/// container throws InvalidCastException. EntityView2 does the same on a SelfServicing one.
		/// </summary>
		public IEntityView EntityView1
		{
			get { return (IEntityView)myView; }
		}

		public IEntityView2 EntityView2
		{
			get { return (IEntityView2)myView; }
		}

		public void CreateProjection(List<IEntityPropertyProjector> projectors, DataTable destination)
		{
			if (myViewType == LLBLGenCommon.DataAccessType.SelfServicing)
			{
				this.EntityView1.CreateProjection(projectors, destination);
			}
			else
			{
				this.EntityView2.CreateProjection(projectors, destination);
			}
		}

		public CollectionCore<TEntity> RelatedCollection
		{
			get
			{
				if (myViewType == LLBLGenCommon.DataAccessType.SelfServicing)
				{
					return (CollectionCore<TEntity>)this.EntityView1.RelatedCollection;
				}
				else
				{
					return (CollectionCore<TEntity>)(this.EntityView2.RelatedCollection);
				}
			}
		}

		public IEntityCollectionCore IRelatedCollection
		{
			get { return this.RelatedCollection; }
		}

		/// <summary>
		/// Returns the related collection without the cast to CollectionCore&lt;TEntity&gt; that
		/// the public RelatedCollection applies.
		/// </summary>
		IEntityCollectionCore IEntityViewContainer.RelatedCollection
		{
			get { return myViewType == LLBLGenCommon.DataAccessType.SelfServicing ? (IEntityCollectionCore)this.EntityView1.RelatedCollection : this.EntityView2.RelatedCollection; }
		}

		public ISortExpression Sorter
		{
			get
			{
				if (myViewType == LLBLGenCommon.DataAccessType.SelfServicing)
				{
					return this.EntityView1.Sorter;
				}
				else
				{
					return this.EntityView2.Sorter;
				}
			}
			set
			{
				if (myViewType == LLBLGenCommon.DataAccessType.SelfServicing)
				{
					this.EntityView1.Sorter = value;
				}
				else
				{
					this.EntityView2.Sorter = value;
				}
			}
		}

		public PostCollectionChangeAction DataChangeAction
		{
			get
			{
				if (myViewType == LLBLGenCommon.DataAccessType.SelfServicing)
				{
					return this.EntityView1.DataChangeAction;
				}
				else
				{
					return this.EntityView2.DataChangeAction;
				}
			}
			set
			{
				if (myViewType == LLBLGenCommon.DataAccessType.SelfServicing)
				{
					this.EntityView1.DataChangeAction = value;
				}
				else
				{
					this.EntityView2.DataChangeAction = value;
				}
			}
		}

		public IPredicate Filter
		{
			get
			{
				if (myViewType == LLBLGenCommon.DataAccessType.SelfServicing)
				{
					return this.EntityView1.Filter;
				}
				else
				{
					return this.EntityView2.Filter;
				}
			}
			set
			{
				if (myViewType == LLBLGenCommon.DataAccessType.SelfServicing)
				{
					this.EntityView1.Filter = value;
				}
				else
				{
					this.EntityView2.Filter = value;
				}
			}
		}

		/// <summary>
		/// The entity is cast to IEntity or IEntity2 to match the view's kind. An entity of the
		/// other kind makes the cast throw rather than giving a not-found index.
		/// </summary>
		public int IndexOf(IEntityCore value)
		{
			if (myViewType == LLBLGenCommon.DataAccessType.SelfServicing)
			{
				return this.EntityView1.IndexOf((IEntity)value);
			}
			else
			{
				return this.EntityView2.IndexOf((IEntity2)value);

			}
		}

		public int Count
		{
			get
			{
				if (myViewType == LLBLGenCommon.DataAccessType.SelfServicing)
				{
					return this.EntityView1.Count;
				}
				else
				{
					return this.EntityView2.Count;
				}
			}
		}

		public CollectionCore<TEntity> ToEntityCollection()
		{
			if (myViewType == LLBLGenCommon.DataAccessType.SelfServicing)
			{
				return (CollectionCore<TEntity>)this.EntityView1.ToEntityCollection();
			}
			else
			{
				return (CollectionCore<TEntity>)this.EntityView2.ToEntityCollection();
			}
		}

		IEntityCollectionCore IEntityViewContainer.ToEntityCollection()
		{
			return this.ToIEntityCollection();
		}

		public IEntityCollectionCore ToIEntityCollection()
		{
			if (myViewType == LLBLGenCommon.DataAccessType.SelfServicing)
			{
				return this.EntityView1.ToEntityCollection();
			}
			else
			{
				return this.EntityView2.ToEntityCollection();
			}
		}

		/// <summary>
		/// The view's non-generic enumerator is cast to IEnumerator&lt;TEntity&gt;, so the object
		/// it returns must implement that generic interface.
		/// </summary>
		public IEnumerator<TEntity> GetEnumerator()
		{
			if (myViewType == LLBLGenCommon.DataAccessType.SelfServicing)
			{
				return (IEnumerator<TEntity>)((System.Collections.IEnumerable)this.EntityView1).GetEnumerator();
			}
			else
			{
				return (IEnumerator<TEntity>)((System.Collections.IEnumerable)this.EntityView2).GetEnumerator();
			}
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}

		public System.Collections.IEnumerator GetIEnumerator()
		{
			return this.GetEnumerator();
		}

		IEntityCore IEntityViewContainer.Item(int index)
		{
			if (myViewType == LLBLGenCommon.DataAccessType.SelfServicing)
			{
				return (TEntity)this.EntityView1[index];
			}
			else
			{
				return (TEntity)this.EntityView2[index];

			}
		}
		
		/// <summary>
		/// The index goes straight to the view's indexer, which handles range checking, and the
		/// result is cast to TEntity.
		/// </summary>
		public TEntity Item(int index)
		{
			if (myViewType == LLBLGenCommon.DataAccessType.SelfServicing)
			{
				return (TEntity)this.EntityView1[index];
			}
			else
			{
				return (TEntity)this.EntityView2[index];

			}
		}
    }
}
