/*
 * Collects the removed-entities tracker collections of LLBLGen entity collections, and later
 * deletes every entity they hold. Add attaches a tracker to a collection, creating one if it is
 * missing, and stores it in myList. ListenTo subscribes to a ChildrenObserver, so each child
 * collection it finds is added unless an OnEntityToBeDeleteTracked handler cancels. The SaveWith
 * overloads and DeleteMulti flatten all trackers through GetAllEntitiesToRemove, let
 * DeleteCommitOrder queue the deletes into a unit of work, and commit it in a self-servicing
 * transaction. The SaveWith overloads then empty every tracker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;

using TorleVio.Framework.LLBLGen.Containers;
using TorleVio.Framework.LLBLGen.Helpers;

using SD.LLBLGen.Pro.ORMSupportClasses;
using TorleVio.Framework.LLBLGen.old;

namespace TorleVio.Framework.LLBLGen.old
{
    public class DeleteTracker
    {
        /// <summary>
        /// A handler sets e.Cancel to true to keep a found child collection out of the tracker.
        /// </summary>
        public delegate void OnEntityToBeDeleteTrackedEventHandler(IEntityCore myEntity, System.ComponentModel.CancelEventArgs e);

        /// <summary>
        /// Copies every entity of every tracker into one new list, in tracker order; the trackers
        /// themselves are not changed.
        /// </summary>
        public IList<IEntityCore> GetAllEntitiesToRemove()
        {
            List<IEntityCore> AllEntities = new List<IEntityCore>();

            for (int i = 0; i < this.UnderlyingList.Count; i++)
            {
                IEntityCollectionCore curList = this.UnderlyingList[i];

                foreach (IEntityCore curEntity in curList)
                {
                    AllEntities.Add(curEntity);
                }
            }

            return AllEntities;
        }

        public void SaveWith(TransactionBase myTransaction)
        {
            // The default is to delete immediately as part of the given transaction.
            SaveWith(myTransaction, true);
        }
        /// <summary>
        /// Each tracked collection is enlisted in the transaction. With AutoDelete the deletes of
        /// all tracked collections run once, in that transaction.
        /// </summary>
        public void SaveWith(TransactionBase myTransaction, bool AutoDelete)
        {
            
            foreach (IEntityCollectionCore curList in this.myList)
            {
                // Each tracker collection is enlisted in the caller's transaction; the cast throws
                // if a tracker does not implement ITransactionalElement.
                myTransaction.Add((ITransactionalElement)curList);
            }

            if (AutoDelete)
            {
                // This passes the caller's transaction, so DeleteMulti does not create one of its
                // own.
                DeleteMulti(myTransaction);
            }

            // This runs whether or not AutoDelete did, so the trackers are empty after this call
            // either way.
            ClearAllEntitiesFromTracker();
        }

        private void ClearAllEntitiesFromTracker()
        {
            // and for cleanliness, re-initalize everything.
            foreach (IEntityCollectionCore curList in this.UnderlyingList)
            {
                // Only the contents are cleared; the trackers stay in myList and stay attached to
                // their source collections, so they keep collecting.
                CollectionHelper.Clear(curList);
            }
        }

        public void SaveWith(UnitOfWork myWork)
        {
            // Both overloads wrap the work, so the shared IUnitOfWorkContainer overload can queue
            // the deletes and commit them.
            UnitOfWorkContainer<UnitOfWork> wrap = new UnitOfWorkContainer<UnitOfWork>(myWork);

            this.SaveWith(wrap);
        }
        public void SaveWith(UnitOfWork2 myWork)
        {
            UnitOfWorkContainer<UnitOfWork2> wrap = new UnitOfWorkContainer<UnitOfWork2>(myWork);
            this.SaveWith(wrap);

        }

        public void SaveWith(IUnitOfWorkContainer myWorkContainer)
        {
            // Returns with nothing queued and nothing cleared when no tracker holds an entity.
            if (this.GetAllEntitiesToRemove().Count == 0) return;

            IList<IEntityCore> DeleteList = this.GetAllEntitiesToRemove();
            DeleteCommitOrder order = new DeleteCommitOrder();

            // DeleteCommitOrder decides how the flattened deletes are queued into the wrapped
            // work.
            order.AddDeletesToWork(myWorkContainer, DeleteList);
            if (DeleteList.Count > 0)
            {
                // Only the first entity is checked, and the transaction is created from that
                // entity with ReadCommitted isolation.
                if (LLBLGenCommon.GetEntityClassType(DeleteList[0]) != LLBLGenCommon.DataAccessType.SelfServicing)
                    throw new Exception("Only self-servicing was supported in this old DeleteTracker thing");

                ITransaction myTransaction = LLBLGenCommon.CreateTransaction((IEntity)DeleteList[0], System.Data.IsolationLevel.ReadCommitted, "DeleteTracker");
                // The commit runs in this newly created transaction, not in one supplied by the
                // caller.
                myWorkContainer.Commit(myTransaction);
            }

            ClearAllEntitiesFromTracker();
        }

        public event OnEntityToBeDeleteTrackedEventHandler OnEntityToBeDeleteTracked;

        #region Observer Crap

        private ChildrenObserver myObserver;

        /// <summary>
        /// Set by ListenTo and passed to Add for each child collection the observer reports.
        /// </summary>
        private bool myAllowExistingDeletedEntites;
        /// <summary>
        /// Causes this object to Add child collections to this object for deletion as those collections are
        /// replaced with a new blank collection.
        /// </summary>
        /// <param name="argObserver"></param>
        public void ListenTo(ChildrenObserver argObserver)
        {
            ListenTo(argObserver, false);
        }

        /// <summary>
        /// Causes this object to Add child collections to this object for deletion as those collections are
        /// replaced with a new blank collection.
        /// </summary>
        /// <param name="argObserver"></param>
        /// <param name="AllowExsitingDeletedEntites">If true, allows child collections to be replaced if the Removed entities collection already exists and contains entities (normally
        /// this is an error condition)</param>
        public void ListenTo(ChildrenObserver argObserver, bool AllowExistingDeletedEntites)
        {
           
            this.myObserver = argObserver;
            this.myAllowExistingDeletedEntites = AllowExistingDeletedEntites;

            // The handler is never unsubscribed here. Listening to a second observer leaves the
            // first one subscribed, and the latest flag then applies to both.
            argObserver.ChildCollectionFound += new ChildrenObserver.ChildCollectionFoundEventHandler(this.ChildCollectionFound);
        }

        /// <summary>
        /// Adds child entity collections for deletion when they are replaced.
        /// </summary>
        /// <param name="argEntity"></param>
        /// <param name="argChildCollection"></param>
        /// <param name="argParentEntity"></param>
        void ChildCollectionFound(IEntityCore argEntity, IEntityCollectionCore argChildCollection, IEntityCore argParentEntity)
        {

            // Cancel starts as false, so with no handler subscribed every found collection is
            // tracked.
            System.ComponentModel.CancelEventArgs e = new System.ComponentModel.CancelEventArgs(false);

            if (this.OnEntityToBeDeleteTracked != null)
            {
                this.OnEntityToBeDeleteTracked(argEntity, e);
            }

            if (e.Cancel == false)
            {
                Add(argChildCollection, this.myAllowExistingDeletedEntites);
            }
        }


        public void AddRemovedEntitiesTrackerCollectionToDelete(IEntityCollectionCore myCollection)
        {
             // This adds the given collection itself as a tracked list, without the duplicate and
             // non-empty checks that Add performs.
             UnderlyingList.Add(myCollection);


        }
        public void Add(IEntityCollectionCore myCollection)
        {
            Add(myCollection, false);
        }

        public void Add(IEntityCollectionCore myCollection, bool AllowExistingDeletedEntites)
        {
            IEntityCollectionCore containedDeleteList = LLBLGenCommon.GetRemovedEntitiesTracker(myCollection);


            // An existing tracker that is not yet in this object and already holds entities throws
            // unless AllowExistingDeletedEntites is true. For example, a tracker holding 2 removed
            // entities throws with the one-argument Add, while an empty existing tracker is
            // accepted.
            if (containedDeleteList != null && !UnderlyingList.Contains(containedDeleteList))
            {   
                if (!AllowExistingDeletedEntites)
                {

                    if (containedDeleteList.Count > 0)
                    {
                        throw new Exception("Cannot Add RemovedEntitiesTracker for Collection "
                                            + myCollection.GetType().ToString()
                                            + " - a RemovedEntitiesTracker already exists, with Deleted entities in it!");
                    }
                }
            }

            // A tracker already in the list is skipped, so adding the same collection twice stores
            // its tracker once. When the collection has no tracker, containedDeleteList is null
            // and a new tracker is created below.
            if (!UnderlyingList.Contains(containedDeleteList))
            {
                IEntityCollectionCore containedList = LLBLGenCommon.GetRemovedEntitiesTracker(myCollection);
                if (containedList == null)
                {
                    containedList = LLBLGenCommon.CreateEntityCollectionCore(myCollection, false);
                    // The new tracker is set on the source collection, so entities later removed
                    // from that collection are collected in it.
                    LLBLGenCommon.SetRemovedEntitiesTracker(myCollection, containedList);
                }

                this.myList.Add(containedList);
            }
        }
        #endregion

        #region Delete Multi
        public void DeleteMulti()
        {
            DeleteMulti(null);
        }

        public void DeleteMulti(ITransaction myTransaction)
        {

            if (this.GetAllEntitiesToRemove().Count == 0)
            {
                return;
            }

            // get a collection to create an entity for transaction initialization
            IEntityCollectionCore deleteList = myList[0];
            if (myTransaction == null)
                myTransaction = LLBLGenCommon.CreateTransaction((IEntity)LLBLGenCommon.CreateEntity(deleteList), System.Data.IsolationLevel.ReadCommitted, "DeleteTrackerDeleteMulti");
            

            DeleteCommitOrder order = new DeleteCommitOrder();

            // The unit of work is always a new self-servicing one, so this path handles
            // self-servicing entities only.
            IUnitOfWorkContainer myWorkContainer = new UnitOfWorkContainer<UnitOfWork>(new UnitOfWork());

            order.AddDeletesToWork(myWorkContainer, this.GetAllEntitiesToRemove());

            // The trackers are not cleared here. SaveWith clears them after calling this, but a
            // direct DeleteMulti call leaves them full.
            myWorkContainer.Commit(myTransaction);
        }

        #endregion

        public bool ContainsDeletedObjects
        {
            get
            {
                // Returns true as soon as any tracker holds an entity, and false when there are no
                // trackers at all.
                foreach (IEntityCollectionCore list in this.UnderlyingList)
                {
                    if (list.Count > 0) return true;
                }

                return false;
            }
        }

        private List<IEntityCollectionCore> myList = new List<IEntityCollectionCore>();

        public List<IEntityCollectionCore> UnderlyingList
        {
            get
            {
                // This is the live myList, so callers can add or remove trackers directly.
                return this.myList;
            }
        }
    }
}
