/*
 * Relays add and remove events from one related entity collection to the graph observer of the
 * entity that owns the collection. The constructor subscribes to EntityAdded and EntityRemoved.
 * Each handler first checks that the involved entity is an IGraphManagedEntity. It then packs the
 * owner entity, the relation, the child and the collection into GraphActionCollectionChangedArgs
 * and fires the matching child event on myEntityObserver.GraphObserver. Dispose unsubscribes both
 * handlers and drops all three references.
 */
#region using statements

using System;
using SD.LLBLGen.Pro.ORMSupportClasses;
using TorleVio.Framework.LLBLGen.Graph;

#endregion

namespace TorleVio.Framework.LLBLGen.Graphs
{
    public class CollectionObserver : IDisposable
    {
        private IEntityCollectionCore myCollection;
        private EntityObserver myEntityObserver;
        /// <summary>
        /// Relation from the owner entity to this collection; it is copied into every event
        /// argument built here.
        /// </summary>
        private IEntityRelation myEntityToCollection;

        public CollectionObserver(IEntityCollectionCore argCollection, EntityObserver argEntityObserver, IEntityRelation argEntityToCollection)
        {

            myCollection = argCollection;
            myEntityObserver = argEntityObserver;
            myEntityToCollection = argEntityToCollection;
            myCollection.EntityRemoved += ChildCollectionEntityRemoved;
            myCollection.EntityAdded += ChildCollectionEntityAdded;


        }


        private void VerifyGraphEntity(IEntityCore entity)
        {

            // A child that is not graph-managed throws before any graph event fires, and the
            // exception reaches whoever raised the collection event.
            if (!(entity is IGraphManagedEntity)) 
                throw new Exception("Entity is not an IGraphManagedEntity!");
                    
        }

        private void ChildCollectionEntityRemoved(object sender, CollectionChangedEventArgs e)
        {

            VerifyGraphEntity(e.InvolvedEntity);
            IGraphManagedEntity myCollectionEntity = (IGraphManagedEntity) e.InvolvedEntity;
            GraphActionCollectionChangedArgs myArgs = CreateGraphAction(myCollectionEntity, LLBLGenCommon.SimpleAddRemoveType.Remove);
            myEntityObserver.GraphObserver.FireEventChildRemoved(myArgs);

        }

        private void ChildCollectionEntityAdded(object sender, CollectionChangedEventArgs e)
        {

            VerifyGraphEntity(e.InvolvedEntity);
            IGraphManagedEntity myCollectionEntity = (IGraphManagedEntity) e.InvolvedEntity;
            GraphActionCollectionChangedArgs myArgs = CreateGraphAction(myCollectionEntity, LLBLGenCommon.SimpleAddRemoveType.Add);
            myEntityObserver.GraphObserver.FireEventChildAdded(myArgs);

        }

        private GraphActionCollectionChangedArgs CreateGraphAction(IGraphManagedEntity myCollectionEntity, LLBLGenCommon.SimpleAddRemoveType AddRemove)
        {

            return new GraphActionCollectionChangedArgs(myEntityObserver.Entity, myEntityToCollection, myCollectionEntity, myCollection, AddRemove);

        }


        #region IDisposable Members

        public void Dispose()
        {

            // The collection's events hold a reference to this observer, so unsubscribing here is
            // what stops the collection from keeping it alive and calling it.
            myCollection.EntityRemoved -= ChildCollectionEntityRemoved;
            myCollection.EntityAdded -= ChildCollectionEntityAdded;

            myCollection = null;
            myEntityToCollection = null;
            myEntityObserver = null;

        }

        #endregion
    }
}
