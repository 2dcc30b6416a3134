/*
 * Wraps either a self-servicing UnitOfWork or an adapter UnitOfWork2 behind IUnitOfWorkContainer,
 * and sends each call to the API that matches. The data-access kind is looked up once in the
 * constructor and kept in myWorkType. Each Add method branches on that value and casts both the
 * wrapped work and the entity or collection to the matching interface. The Commit overloads do not
 * branch: the adapter overloads cast to UnitOfWork2 and the transaction overloads cast to
 * UnitOfWork. The caller must therefore pick the overload that matches the wrapped kind, or the
 * cast throws InvalidCastException.
 */
using System;

using SD.LLBLGen.Pro.ORMSupportClasses;

namespace TorleVio.Framework.LLBLGen.Containers
{
    public class UnitOfWorkContainer<TUnitOfWork> : IUnitOfWorkContainer
    {
        TUnitOfWork myWork;
        LLBLGenCommon.DataAccessType myWorkType;

        public UnitOfWorkContainer(TUnitOfWork argUnitOfWork)
        {
            myWork = argUnitOfWork;

            // The value is stored once and never reassigned, so every later Add call takes the
            // same branch.
            myWorkType = LLBLGenCommon.GetDataAccessType(this);
        }

        #region IUnitOfWorkContainer Members

        private object IUnitOfWork
        {
            get { return myWork; }
        }
        /// <summary>
        /// This is an explicit implementation, so the untyped work is reachable only through the
        /// interface; EntityView returns the typed one.
        /// </summary>
        object IUnitOfWorkContainer.UnitOfWork
        {
            get { return this.IUnitOfWork; }
            
        }

        #endregion

        /// <summary>
        /// Gets the wrapped unit of work.
        /// </summary>
        public TUnitOfWork EntityView
        {
            get { return myWork; }
        }

        private UnitOfWork UnitOfWork1
        {
            // The cast goes through object because TUnitOfWork has no constraint, and C# does not
            // allow a direct cast from an unconstrained type parameter to a class.
            get { return (UnitOfWork)((object)myWork); }
        }

        private UnitOfWork2 UnitOfWork2
        {
            get { return (UnitOfWork2)((object)myWork); }
        }

        public void AddCollectionForDelete(IEntityCollectionCore myEntityCollection)
        {
            if (myWorkType == LLBLGenCommon.DataAccessType.SelfServicing)
            {
                // The argument must match the wrapped kind; a self-servicing work given an adapter
                // collection fails here on the cast.
                this.UnitOfWork1.AddCollectionForDelete((IEntityCollection)myEntityCollection);
            }
            else
            {
                this.UnitOfWork2.AddCollectionForDelete((IEntityCollection2)myEntityCollection);
            }
        }
        public void AddCollectionForSave(IEntityCollectionCore myEntityCollection)
        {
            if (myWorkType == LLBLGenCommon.DataAccessType.SelfServicing)
            {
                this.UnitOfWork1.AddCollectionForSave((IEntityCollection)myEntityCollection);
            }
            else
            {
                this.UnitOfWork2.AddCollectionForSave((IEntityCollection2)myEntityCollection);
            }

        }

        public void AddForDelete(IEntityCore myEntity)
        {
            if (myWorkType == LLBLGenCommon.DataAccessType.SelfServicing)
            {
                this.UnitOfWork1.AddForDelete((IEntity)myEntity);
            }
            else
            {
                this.UnitOfWork2.AddForDelete((IEntity2)myEntity);
            }
        }

        public void AddForSave(IEntityCore myEntity)
        {
            // Callers that give no flags get refetch true and, through the next overload,
            // recursive true.
            bool refetch = true;

            AddForSave(myEntity, refetch);
        }
        
        public void AddForSave(IEntityCore myEntity, bool refetch)
        {
            bool recursive = true;

            AddForSave(myEntity, refetch, recursive);
        }

        public void AddForSave(IEntityCore myEntity, bool refetch, bool recursive)
        {
            if (myWorkType == LLBLGenCommon.DataAccessType.SelfServicing)
            {
                // The self-servicing API takes only recursive, so refetch has no effect on this
                // path.
                this.UnitOfWork1.AddForSave((IEntity)myEntity, recursive);
            }
            else
            {
                // The second argument is passed as null, and both refetch and recursive go
                // through.
                this.UnitOfWork2.AddForSave((IEntity2)myEntity, null, refetch, recursive);
            }
        }

        /// <summary>
        /// The adapter kind queues a direct delete of the collection's entity type over a bucket of
        /// the filter and relations.
        /// </summary>
        public virtual void AddDeleteMultiCall(IEntityCollectionCore collection, IPredicate filter, IRelationCollection relations)
        {
            if (myWorkType == LLBLGenCommon.DataAccessType.SelfServicing)
            {
                this.UnitOfWork1.AddDeleteMultiCall((IEntityCollection)collection, filter, relations);
            }
            else
            {
                // The adapter API takes a predicate bucket instead of a filter plus relations, so
                // the bucket is built from the filter first.
                RelationPredicateBucket bucket = new RelationPredicateBucket(filter);
                // A null relations argument is replaced by an empty collection, so the loop simply
                // adds nothing.
                foreach (IEntityRelation relation in relations ?? new RelationCollection()) bucket.Relations.Add(relation);
                // A throwaway entity created from the collection supplies the entity type that the
                // direct delete targets.
                this.UnitOfWork2.AddDeleteEntitiesDirectlyCall(LLBLGenCommon.CreateEntity(collection).GetType(), bucket);
            }
        }
        public virtual void AddDeleteMultiCall(IEntityCollectionCore collection, IPredicate filter)
        {
            // Passing null relations is allowed: the adapter branch turns it into an empty
            // relation list, and the self-servicing branch passes it through unchanged.
            this.AddDeleteMultiCall(collection, filter, null);
        }

        #region Commit Methods

        /// <summary>
        /// The container must wrap a UnitOfWork2; otherwise the cast throws.
        /// </summary>
        public virtual int Commit(IDataAccessAdapter adapterToUse)
        {
            return this.UnitOfWork2.Commit(adapterToUse);
        }

        public virtual int Commit(IDataAccessAdapter adapterToUse, bool autoCommit)
        {
            return this.UnitOfWork2.Commit(adapterToUse, autoCommit);
        }
        
        /// <summary>
        /// The container must wrap a self-servicing UnitOfWork; otherwise the cast throws.
        /// </summary>
        public virtual int Commit(ITransaction transactionToUse)
        {
            return this.UnitOfWork1.Commit(transactionToUse);
        }

        public virtual int Commit(ITransaction transactionToUse, bool autoCommit)
        {
            return this.UnitOfWork1.Commit(transactionToUse, autoCommit);
        }
        #endregion Commit Methods
    }
}
