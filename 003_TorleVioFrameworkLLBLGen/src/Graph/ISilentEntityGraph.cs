using System;
using System.Collections.Generic;

namespace TorleVio.Framework.LLBLGen.Graph
{
    /// <summary>
    /// Public view of a graph of related entities, with a root and a set of entities marked for
    /// deletion.
    /// </summary>
    public interface ISilentEntityGraph
    {
        /// <summary>
        /// Clones the graph.
        /// </summary>
        ISilentEntityGraph Clone();
        /// <summary>
        /// Gets All Entities In The Graph.
        /// </summary>
        IList<IGraphManagedEntity> GetAllEntitiesInGraph();
        /// <summary>
        /// Gets A List Of Entities Marked For Deletion
        /// </summary>
        /// <returns>List Of Entities Marked For Deletion</returns>
        IList<IGraphManagedEntity> GetEntitiesToDelete();

        IGraphManagedEntity RootEntity { get; }
        void MarkForDelete(IGraphManagedEntity myEntity);
        bool IsSavePointGraph { get; }
    }
    /// <summary>
    /// Internal counterpart exposing the mutable state, keyed by Guid, behind the public graph
    /// view.
    /// </summary>
    internal interface ISilentEntityGraphInternal
    {
        void BuildLookupCache();
        Dictionary<System.Guid, IGraphManagedEntity> Deletes { get; }
        Dictionary<System.Guid, IGraphManagedEntity> LookupCache { get; }
        bool IsSavePointGraph { get; set; }
    }
}
