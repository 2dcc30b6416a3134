/*
 * Forms one node of the walk that ChildrenObserver makes over an entity graph. The constructor
 * records the entity's parent, raises OnRecursing, and then registers the level with the root
 * observer. It subscribes to the entity, creates a level for each entity in its child collections
 * and for each loaded related entity. For related entities not yet loaded it waits through
 * ParentObserver. Later collection adds and newly loaded related entities create new levels in the
 * same way, so the walk grows with the graph. Shared state lives on the root observer; a level
 * keeps only what it subscribed to, so StopObserving can detach it.
 */
using System;
using SD.LLBLGen.Pro.ORMSupportClasses;
using System.ComponentModel;
using System.Collections.Generic;

namespace TorleVio.Framework.LLBLGen.old
{
    internal class GraphObserverLevel
    {
        protected ChildrenObserver myRootObserver;
        protected IEntityCore myParentEntity;
        protected IEntityCore myEntity;
        /// <summary>
        /// The collections and ParentObservers this level subscribed to, so StopObserving can
        /// detach from them.
        /// </summary>
        private List<IEntityCollectionCore> myCollections = new List<IEntityCollectionCore>();
        private List<ParentObserver> myParentObservers = new List<ParentObserver>();

        public GraphObserverLevel(ChildrenObserver RootObserver, IEntityCore Entity, IEntityCore ParentEntity)
        {
            myRootObserver = RootObserver;
            myEntity = Entity;
            myParentEntity = ParentEntity;
            // Starts uncancelled; an OnRecursing handler may set Cancel.
            CancelEventArgs e = new CancelEventArgs(false);
            myRootObserver.RaiseOnRecursingEvent(myEntity, e);

            // The map entry is written before the cancel check, so a cancelled entity is still
            // recorded with its first parent.
            if (!myRootObserver.myChildParentDictionary.ContainsKey(Entity))
            {
                myRootObserver.myChildParentDictionary.Add(Entity, ParentEntity);
            }


            if (e.Cancel)
                return;

            if (myEntity != null)
                NotifyRelatedEntitiesChanged();
        }

        private bool AlreadyUpdating = false;

        private void NotifyRelatedEntitiesChanged()
        {
            if (myEntity == null) return;

            // If another level already observes this entity, this level subscribes to nothing and
            // never enters myLevels.
            if (myRootObserver.myObservedEntities.Contains(myEntity))
                return;

            myRootObserver.myObservedEntities.Add(myEntity);
            // myLevels is kept in step with myObservedEntities: both gain the entity together, and
            // the Contains check above keeps Add from seeing a duplicate key.
            myRootObserver.myLevels.Add(myEntity, this);
            if (!Object.ReferenceEquals(myEntity, myRootObserver.myRootEntity))
            {
                myEntity.PropertyChanged += EntityPropertyChanged;
            }

            // The non-short-circuit | evaluates both comparisons but gives the same result as ||.
            if (myRootObserver.myListenTo == LLBLGenCommon.ObserverListenLevel.ChildrenAndSiblings | myRootObserver.myListenTo == LLBLGenCommon.ObserverListenLevel.Children)
            {
                Dictionary<IEntityRelation, IEntityCollectionCore> ChildCollection = LLBLGenCommon.GetChildEntities(myEntity, true);
                if (ChildCollection != null)
                {
                    foreach (IEntityRelation relation in ChildCollection.Keys)
                    {
                        IEntityCollectionCore ChildCollectionItem = ChildCollection[relation];
                        if (ChildCollectionItem != null)
                        {
                            myRootObserver.RaiseChildCollectionFoundEvent(myEntity, ChildCollectionItem, myParentEntity);

                            // Entities already in the collection are walked now; entities added
                            // later reach ChildCollectionEntityAdded through the subscription
                            // below.
                            foreach (IEntityCore childEntity in ChildCollectionItem)
                            {
                                new GraphObserverLevel(myRootObserver, childEntity, myEntity);
                            }
                            ChildCollectionItem.EntityRemoved += ChildCollectionEntityRemoved;
                            ChildCollectionItem.EntityAdded += ChildCollectionEntityAdded;
                            myCollections.Add(ChildCollectionItem);
                        }
                    }
                }
            }

            Dictionary<IEntityRelation, IEntityCore> SiblingEntities = LLBLGenCommon.GetSiblingEntities(myEntity, true);

            // A loaded related entity is handled at once. A null one gets a ParentObserver that
            // calls SiblingLoaded when it is set or loaded.
            foreach (IEntityRelation relation in SiblingEntities.Keys)
            {
                IEntityCore SiblingEntity = SiblingEntities[relation];

                if (SiblingEntity != null)
                {
                    SiblingLoaded(SiblingEntity);
                }
                else
                {
                    ParentObserver parentObserver = new ParentObserver(myEntity, relation);
                    parentObserver.ParentChangedOrLoaded += SiblingChangedOrLoadedHandler;
                    myParentObservers.Add(parentObserver);
                }
            }
        }

        /// <summary>
        /// Each property change raises two events, in this order: ChildPropertyChanged, then
        /// ChildChanged, both naming this entity and its parent.
        /// </summary>
        private void EntityPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            myRootObserver.RaiseChildPropertyChangedEvent(myEntity, e, myParentEntity);
            myRootObserver.RaiseChildChangedEvent(myEntity, myParentEntity);
        }

        /// <summary>
        /// A level is created only for an entity not yet observed, but the three events are raised
        /// either way. They report the add, a change to this entity, and a change to the new entity
        /// with this entity as its parent.
        /// </summary>
        private void ChildCollectionEntityAdded(object sender, CollectionChangedEventArgs e)
        {
            IEntityCore newEntity = e.InvolvedEntity;
            if(!myRootObserver.GetObservedEntities().Contains( newEntity))
            {
                new GraphObserverLevel(myRootObserver, newEntity, myEntity);
            }

            myRootObserver.RaiseChildCollectionEntityAddedEvent(myEntity, newEntity, myParentEntity);
            myRootObserver.RaiseChildChangedEvent(myEntity, myParentEntity);
            myRootObserver.RaiseChildChangedEvent(newEntity, myEntity);

        }
        private void ChildCollectionEntityRemoved(object sender, CollectionChangedEventArgs e)
        {
            IEntityCore entityToRemove = e.InvolvedEntity;

            // The removed entity's own level stops forwarding its property changes; its
            // collection subscriptions stay attached, and it stays in the observed list.
            GraphObserverLevel removedLevel;
            if (myRootObserver.myLevels.TryGetValue(entityToRemove, out removedLevel))
                entityToRemove.PropertyChanged -= removedLevel.EntityPropertyChanged;

            myRootObserver.RaiseChildCollectionEntityRemovedEvent(myEntity, entityToRemove, myParentEntity);
            myRootObserver.RaiseChildChangedEvent(myEntity, myParentEntity);
            myRootObserver.RaiseChildChangedEvent(entityToRemove, myEntity);
        }

        /// <summary>
        /// Detaches every handler this level attached.
        /// </summary>
        internal void StopObserving()
        {
            myEntity.PropertyChanged -= EntityPropertyChanged;
            foreach (IEntityCollectionCore collection in myCollections)
            {
                collection.EntityRemoved -= ChildCollectionEntityRemoved;
                collection.EntityAdded -= ChildCollectionEntityAdded;
            }
            // Disposes the observers that were waiting for unloaded related entities.
            foreach (ParentObserver parentObserver in myParentObservers) parentObserver.Dispose();
        }

        private void SiblingChangedOrLoadedHandler(ParentChangedEventArgs e)
        {
            // NewParent is the related entity that has just been set or loaded.
            SiblingLoaded(e.NewParent);
        }

        private void SiblingLoaded(IEntityCore mySibling)
        {
            // Under the Children listen level, related entities are neither walked nor reported.
            // ParentObservers are still created for the unloaded ones.
            if (myRootObserver.myListenTo == LLBLGenCommon.ObserverListenLevel.ChildrenAndSiblings | myRootObserver.myListenTo == LLBLGenCommon.ObserverListenLevel.Siblings)
            {
                if (!myRootObserver.myObservedEntities.Contains(mySibling))
                {
                    // The new level walks the sibling's own subtree before SiblingFound is raised.
                    // The events fire only the first time the sibling is seen.
                    new GraphObserverLevel(myRootObserver, mySibling, myEntity);

                    myRootObserver.RaiseSiblingFoundEvent(myEntity, mySibling, myParentEntity);
                    myRootObserver.RaiseChildChangedEvent(myEntity, myParentEntity);
                }
            }
        }
    }

}
