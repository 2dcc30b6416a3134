using System;
using System.Collections.Generic;

namespace TorleVio.Framework.LLBLGen.Graph
{
    /// <summary>
    /// A graph of the entities reached from a root, with the entities marked for deletion keyed by
    /// ObjectID. It does not watch for changes; EntityGraph adds that on top of it.
    /// </summary>
    public class SilentEntityGraph : ISilentEntityGraph, ISilentEntityGraphInternal
    {
        private Dictionary<Guid, IGraphManagedEntity> myDeletes = new Dictionary<Guid, IGraphManagedEntity>();
        private Dictionary<Guid, IGraphManagedEntity> myLookupCache = new Dictionary<Guid, IGraphManagedEntity>();
        private bool myIsSavePointGraph;

        /// <summary>
        /// The root is told of its graph at once, so RootEntity.EntityGraph is set before any
        /// observer starts.
        /// </summary>
        public SilentEntityGraph(IGraphManagedEntity argRootEntity)
        {
            RootEntity = argRootEntity;
            argRootEntity.EntityGraph = this;
        }

        public IGraphManagedEntity RootEntity { get; private set; }

        protected Dictionary<Guid, IGraphManagedEntity> Deletes
        {
            get { return myDeletes; }
        }

        public bool IsSavePointGraph
        {
            get { return myIsSavePointGraph; }
        }

        /// <summary>
        /// Marking an entity again keeps its one entry.
        /// </summary>
        public virtual void MarkForDelete(IGraphManagedEntity myEntity)
        {
            myDeletes[myEntity.ObjectID] = myEntity;
        }

        /// <summary>
        /// The entities reached from the root, read anew on each call.
        /// </summary>
        public IList<IGraphManagedEntity> GetAllEntitiesInGraph()
        {
            List<IGraphManagedEntity> entities = new List<IGraphManagedEntity>();
            foreach (IGraphManagedEntity myEntity in LLBLGenCommon.GetEntitiesInGraph(RootEntity))
            {
                entities.Add(myEntity);
            }
            return entities;
        }

        public IList<IGraphManagedEntity> GetEntitiesToDelete()
        {
            return new List<IGraphManagedEntity>(myDeletes.Values);
        }

        /// <summary>
        /// The root and the deletes are copied in one binary round trip, so an entity reached from
        /// both stays one object in the copy, and every copy keeps its ObjectID. The copy's lookup
        /// cache is built at once.
        /// </summary>
        public ISilentEntityGraph Clone()
        {
            object[] copy = (object[])TorleVio.Framework.Support.Serialization.CloneHelper.CloneObjectBinary(new object[] { RootEntity, GetEntitiesToDelete() });
            SilentEntityGraph clone = new SilentEntityGraph((IGraphManagedEntity)copy[0]);
            foreach (IGraphManagedEntity myEntity in (IList<IGraphManagedEntity>)copy[1])
            {
                clone.myDeletes.Add(myEntity.ObjectID, myEntity);
            }
            ((ISilentEntityGraphInternal)clone).BuildLookupCache();
            return clone;
        }

        #region ISilentEntityGraphInternal - Hidden (explicit) interface implementation
        /// <summary>
        /// Maps the ObjectID of every entity now in the graph to that entity; entities that left
        /// the graph drop out.
        /// </summary>
        void ISilentEntityGraphInternal.BuildLookupCache()
        {
            myLookupCache.Clear();
            foreach (IGraphManagedEntity myEntity in GetAllEntitiesInGraph())
            {
                myLookupCache[myEntity.ObjectID] = myEntity;
            }
        }

        Dictionary<Guid, IGraphManagedEntity> ISilentEntityGraphInternal.Deletes
        {
            get { return myDeletes; }
        }

        Dictionary<Guid, IGraphManagedEntity> ISilentEntityGraphInternal.LookupCache
        {
            get { return myLookupCache; }
        }

        bool ISilentEntityGraphInternal.IsSavePointGraph
        {
            get { return myIsSavePointGraph; }
            set { myIsSavePointGraph = value; }
        }
        #endregion
    }
}
