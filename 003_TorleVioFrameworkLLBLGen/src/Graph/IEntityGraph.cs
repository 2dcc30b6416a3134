using System;
using System.Collections.Generic;
using TorleVio.Framework.LLBLGen.Graph;
using SD.LLBLGen.Pro.ORMSupportClasses;
using TorleVio.Framework.LLBLGen.Graphs;


namespace TorleVio.Framework.LLBLGen.Graph
{
    /// <summary>
    /// A graph of entities whose changes are tracked; child graphs can be opened on it and later
    /// applied to or closed against it.
    /// </summary>
    public interface IEntityGraph : ISilentEntityGraph
    {
        /// <summary>
        /// Applies this graph's changes to the graph it came from.
        /// </summary>
        void Apply();
        /// <summary>
        /// Returns a list of this graph's ChildGraph objects
        /// </summary>
        IList<IEntityGraph> ChildGraphs { get; }
        void Close(GraphCloseMethod myCloseMethod);
        /// <summary>
        /// The overload with a flag lets callers choose whether child graphs are closed along with
        /// this one.
        /// </summary>
        void Close(GraphCloseMethod myCloseMethod, bool AlsoCloseChildren);
        void Dispose();
        event EventHandler EntityDeleteChanged;
        event EventHandler GraphChanged;
        GraphHistory GraphHistory { get; }

        IGraphManager GraphManager { get; }
        GraphObserver GraphObserver { get; }

        /// <summary>
        /// Returns True if the child
        /// entity is found anywhere
        /// in the graph -- not just 
        /// one level.
        /// Returns False if the entity
        /// is not found in the graph
        /// </summary>
        bool isChildOf(IGraphManagedEntity myEntity, IGraphManagedEntity myChildInQuestion);

        /// <summary>
        /// Returns True if this entity has been added, removed, or changed on the current graph -- regardless of whether the graph has been applied to a unit of work
        /// </summary>
        bool IsDirtyDuringThisGraph { get; }

        /// <summary>
        /// Counterpart of isChildOf that searches for a parent instead of a child.
        /// </summary>
        bool isParentOf(IGraphManagedEntity myEntity, IGraphManagedEntity myParentInQuestion);

        GraphMergeType MergeType { get; }

        /// <summary>
        /// A child graph can be opened on an entity that is not yet in this graph, at the merge
        /// point given.
        /// </summary>
        IEntityGraph OpenChildGraph(GraphMergePointArgs newEntityMergePointArgs, IGraphManagedEntity argNewRootEntityNotYetInParentGraph);
        IEntityGraph OpenChildGraph();
        IEntityGraph OpenChildGraph(IGraphManagedEntity argNewRootEntity);

        IEntityGraph ParentGraph { get; }

        event EventHandler ReviveParentGraphAfterChildBranchCompleted;
        SilentEntityGraph StartGraph { get; }
        void UnMarkForDelete(IGraphManagedEntity myEntity);
    }
}
