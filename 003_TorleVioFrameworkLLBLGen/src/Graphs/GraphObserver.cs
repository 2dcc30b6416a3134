/*
 * Tracks each entity reachable from one root entity of a graph. It keeps one EntityObserver per
 * entity and points each entity's EntityGraph at that graph. StartListening resets this state and
 * then walks the root's graph. Entities that join later through a parent change or an added child
 * are walked and added before the matching event is raised. The internal FireEvent methods relay
 * changes as public events, and adding or removing an entity raises the size-expanded or
 * size-contracted event.
 */
using System;
using System.Collections.Generic;
using TorleVio.Framework.LLBLGen.Graph;
using TorleVio.Framework.LLBLGen.Observers;
using SD.LLBLGen.Pro.ORMSupportClasses;

namespace TorleVio.Framework.LLBLGen.Graphs
{
    public class GraphObserver : IGraphObserver
    {
        private IGraphManagedEntity myRootEntity;
        /// <summary>
        /// The key set is the graph's membership, and it prevents a second observer for the same
        /// entity.
        /// </summary>
        private Dictionary<IGraphManagedEntity, EntityObserver> myObservedEntities = new Dictionary<IGraphManagedEntity, EntityObserver>();
        /// <summary>
        /// The graph assigned to the EntityGraph of each entity added here.
        /// </summary>
        private IEntityGraph myGraph;

        public GraphObserver(IEntityGraph graph)
        {
            myGraph = graph;
        }

        public IGraphManagedEntity RootEntity { get { return myRootEntity; } }

        /// <summary>
        /// Resets first, so a second call leaves no stale observers. A null root throws only after
        /// that reset, which leaves the observer empty.
        /// </summary>
        internal void StartListening(IGraphManagedEntity argRootEntity)
        {
            // start over
            StopListening();

            myRootEntity = argRootEntity;

            if (myRootEntity == null)
                throw new NullReferenceException("Cannot start GraphObserver!  RootEntity is null!");

            // Each reachable entity is added; AddToObserver skips any entity already present, so
            // repeats in the walk are harmless.
            foreach (IGraphManagedEntity myEntity in LLBLGenCommon.GetEntitiesInGraph(myRootEntity))
            {
                AddToObserver(myEntity);
            }
        }

        /// <summary>
        /// Disposes every entity observer before clearing the map. Unlike RemoveFromObserver, it
        /// leaves each entity's EntityGraph as it is and raises no size events.
        /// </summary>
        internal void StopListening()
        {
            foreach (EntityObserver myObserver in myObservedEntities.Values)
            {
                myObserver.Dispose();
            }

            myRootEntity = null;
            myObservedEntities.Clear();
        }

        /// <summary>
        /// A duplicate add returns early, with no second observer and no event. The entity is
        /// registered and attached to the graph before GraphSizeExpanded fires, so handlers already
        /// see it as tracked.
        /// </summary>
        public void AddToObserver(IGraphManagedEntity myEntity)
        {
            if (myObservedEntities.ContainsKey(myEntity)) return;

            EntityObserver observer = new EntityObserver(myEntity, this);
            myObservedEntities.Add(myEntity, observer);

            // let the entity know about this graph.
            myEntity.EntityGraph = myGraph;

            // fire event
            if (GraphSizeExpanded != null)
                GraphSizeExpanded(this, new GraphActionSizeExpandedArgs(myEntity));
        }

        /// <summary>
        /// Does nothing for an untracked entity. Otherwise the entity is detached and
        /// GraphSizeContracted fires before the entity's observer is disposed.
        /// </summary>
        public void RemoveFromObserver(IGraphManagedEntity myEntity)
        {
            if (myObservedEntities.ContainsKey(myEntity))
            {
                EntityObserver observer = myObservedEntities[myEntity];
                myObservedEntities.Remove(myEntity);

                // let the entity know it is no longer associated with this graph.
                myEntity.EntityGraph = null;

                // fire event
                if (GraphSizeContracted != null)
                    GraphSizeContracted(this, new GraphActionSizeContractedArgs(myEntity));

                observer.Dispose();
            }
        }

        #region definitions

        public delegate void FieldChangedDelegate(object sender, GraphActionFieldChangedArgs e);
        public delegate void ParentChangedDelegate(object sender, GraphActionParentChangedArgs e);
        public delegate void CollectionChangedDelegate(object sender, GraphActionCollectionChangedArgs e);
        public delegate void EntityDeleteChangedDelegate(object sender, GraphActionDeleteChangeArgs e);
        /// <summary>
        /// Shared by both size events; they pass expanded or contracted args, which both derive
        /// from this base type.
        /// </summary>
        public delegate void GraphSizeChangedDelegate(object sender, GraphActionSizeChangedArgsBase e);

        #endregion

        #region events
        public event FieldChangedDelegate FieldChanged;
        public event	ParentChangedDelegate ParentChanged;
        public event CollectionChangedDelegate ChildAdded;
        public event CollectionChangedDelegate ChildRemoved;
        public event EntityDeleteChangedDelegate EntityDeleteChanged;

        public event GraphSizeChangedDelegate GraphSizeExpanded;
        public event GraphSizeChangedDelegate GraphSizeContracted; 
        #endregion


        /// <summary>
        /// Raises FieldChanged with this observer as sender, and does nothing when no handler is
        /// attached.
        /// </summary>
        internal void FireEventFieldChanged(GraphActionFieldChangedArgs e)
        {
            if (FieldChanged != null) FieldChanged(this, e); 
        }

        /// <summary>
        /// Tracks the new end entity and everything reachable from it before notifying handlers, so
        /// they see the newly linked entities as members. A null end entity only raises the event.
        /// </summary>
        internal void FireEventParentChanged(GraphActionParentChangedArgs e)
        {
            // This parent points to newEntity so lets' add it to the graph so we can keep track of it,
            // and of the entities it brings along.
            if(e.EndEntity != null)
                foreach (IGraphManagedEntity myEntity in LLBLGenCommon.GetEntitiesInGraph(e.EndEntity))
                    AddToObserver(myEntity);

            if (ParentChanged != null) ParentChanged(this, e);
        }

        /// <summary>
        /// Uses the same order as a parent change: the added child and its reachable entities are
        /// tracked before ChildAdded fires.
        /// </summary>
        internal void FireEventChildAdded(GraphActionCollectionChangedArgs e)
        {
            // This parent points to newEntity so lets' add it to the graph so we can keep track of it,
            // and of the entities it brings along.
            if (e.EndEntity != null)
                foreach (IGraphManagedEntity myEntity in LLBLGenCommon.GetEntitiesInGraph(e.EndEntity))
                    AddToObserver(myEntity);
            
            if (ChildAdded != null) ChildAdded(this, e);
        }

        /// <summary>
        /// Only relays the event; this method does not remove the child from the observer.
        /// </summary>
        internal void FireEventChildRemoved(GraphActionCollectionChangedArgs e)
        {
            if (ChildRemoved != null) ChildRemoved(this, e);
        }

        internal void FireEventEntityDeleteChanged(GraphActionDeleteChangeArgs e)
        {
            if (EntityDeleteChanged != null) EntityDeleteChanged(this, e);
        }
    }
}
