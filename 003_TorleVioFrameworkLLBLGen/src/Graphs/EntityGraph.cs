/*
 * Manages a nested editing scope over a graph of entities, where each graph can open child graphs
 * that work on copies and later merge back. On creation and after every Apply, the graph takes a
 * savepoint: a binary clone of its root entity stored in a TSavepointCacheAdapter under a fresh
 * Guid key. The savepoint is read back lazily through StartGraph. A GraphObserver reports field,
 * relation and delete changes, and these set IsDirtyDuringThisGraph and raise GraphChanged. Apply
 * merges into the parent graph, either by diffing or by attaching the root at a merge point. Close
 * requires every child graph to be closed first, then optionally applies and disposes.
 */
using System;
using System.Collections.Generic;

using System.Collections;

using TorleVio.Framework.Caching;
using TorleVio.Framework.LLBLGen.Graph;

namespace TorleVio.Framework.LLBLGen.Graphs
{
    /// <summary>
    /// TSavepointCacheAdapter is created through Activator.CreateInstance, so it needs a public
    /// parameterless constructor; without one, the failure comes at run time rather than compile
    /// time.
    /// </summary>
    public class EntityGraph<TSavepointCacheAdapter> : SilentEntityGraph, IEntityGraph, ISilentEntityGraph, IEntityGraphInternal, IDisposable
        where TSavepointCacheAdapter : CacheAdapterBase
    {
        #region MemberVariables
        /// <summary>
        /// Set only for graphs opened at a merge point, and cleared by the first Apply.
        /// </summary>
        private GraphMergePointArgs MergePointArgs;
        /// <summary>
        /// Cache key of the current savepoint; replaced each time a new savepoint is taken.
        /// </summary>
        private Guid StartGraphCacheKey;
        /// <summary>
        /// Holds the savepoint once it has been read; while null, the savepoint is still in the
        /// cache under StartGraphCacheKey.
        /// </summary>
        private SilentEntityGraph _startGraph;

        /// <summary>
        /// Both dictionaries are rebuilt on every isChildOf or isParentOf call and hold relations
        /// at any depth, not only direct links.
        /// </summary>
        private Dictionary<IGraphManagedEntity, IList<IGraphManagedEntity>> myChildDictionary = new Dictionary<IGraphManagedEntity, IList<IGraphManagedEntity>>();
        private Dictionary<IGraphManagedEntity, IList<IGraphManagedEntity>> myParentDictionary = new Dictionary<IGraphManagedEntity, IList<IGraphManagedEntity>>();

        #region Events
        /// Changes that happen to any contained Entity
        public event EventHandler EntityDeleteChanged;
        /// <summary>
        /// Raised at the end of construction, after each Apply and after each change the observer
        /// reports.
        /// </summary>
        public event EventHandler GraphChanged;
        #endregion Events
        #endregion MemberVariables

        #region Properties
        public IGraphManager GraphManager { get; private set; }
        public IEntityGraph ParentGraph { get; private set; }
        public IList<IEntityGraph> ChildGraphs { get; private set; }
        public GraphObserver GraphObserver { get; private set; }
        public GraphHistory GraphHistory { get; private set; }
        public GraphMergeType MergeType { get; private set; }
        #endregion Properties

        #region Constructors
        /// <summary>
        /// Opens a top-level graph, whose GraphManager stays null unless it is set through
        /// IEntityGraphInternal.GraphManager.
        /// </summary>
        public EntityGraph(IGraphManagedEntity argRootEntity)
            : this(argRootEntity, null)
        { }

        /// <summary>
        /// Constructor that MUST be called each time a child entitygraph is opened.
        /// </summary>
        /// <param name="argRootEntity"></param>
        /// <param name="argParentGraph"></param>
        public EntityGraph(IGraphManagedEntity argRootEntity, IEntityGraph argParentGraph)
            : base(argRootEntity)
        {
            // A child takes its GraphManager from the parent, so the concurrency mode used by
            // Apply comes from the top-level graph's manager.
            this.ParentGraph = argParentGraph;
            if (argParentGraph != null)
                this.GraphManager = argParentGraph.GraphManager;

            MergeType = GraphMergeType.MergeDifferences;
            NewCommon();
        }

        /// <summary>
        /// Opens a graph around a new entity that Apply will attach to the parent through a
        /// relation. A null argMergePoint with a parent present fails with a NullReferenceException
        /// when the relation is read.
        /// </summary>
        public EntityGraph(IGraphManagedEntity argRootEntity, IEntityGraph argParentGraph, GraphMergePointArgs argMergePoint)
            : base(argRootEntity)
        {
            this.ParentGraph = argParentGraph;
            if (argParentGraph != null)
                this.GraphManager = argParentGraph.GraphManager;

            MergeType = GraphMergeType.MergePoint;
            MergePointArgs = argMergePoint;
            if (ParentGraph != null)
            {
                // The relation's end entity type must equal the root's runtime type exactly; a
                // subclass instance is rejected.
                Type EndEntityType = LLBLGenCommon.GetRelationEndEntityType(argMergePoint.RelationToAddNewEntityTo, argRootEntity.GetType());
                if (EndEntityType != argRootEntity.GetType())
                {
                    throw new Exception("EntityTypes at Relation and new RootEntity of Merge Point do not match!");
                }
            }
            else
            {
                throw new Exception("Parent Graph cannot be null for a Merge Point");
            }

            NewCommon();
        }

        /// <summary>
        /// The savepoint is taken before the observer starts listening, so it captures the root as
        /// it was when the graph opened.
        /// </summary>
        private void NewCommon()
        {
            ChildGraphs = new List<IEntityGraph>();
            IsDirtyDuringThisGraph = false;

            CreateStartSavepoint();

            // Observer watch for changes at any Entity contained within the graph
            GraphObserver = new GraphObserver(this);
            GraphObserver.ParentChanged += new GraphObserver.ParentChangedDelegate(ParentChangedHandler);
            GraphObserver.ChildAdded += new GraphObserver.CollectionChangedDelegate(ChildAddedHandler);
            GraphObserver.ChildRemoved += new GraphObserver.CollectionChangedDelegate(ChildRemovedHandler);
            GraphObserver.FieldChanged += new GraphObserver.FieldChangedDelegate(FieldChangedHandler);
            GraphObserver.EntityDeleteChanged += new GraphObserver.EntityDeleteChangedDelegate(EntityDeleteChangedHandler);
            GraphObserver.StartListening(RootEntity);

            GraphHistory = new GraphHistory(this);

            OnGraphChanged();
        }

        /// <summary>
        /// Used only by the merge-point branch of Apply, which copies this graph's pending deletes
        /// into the parent under the same keys.
        /// </summary>
        private void CopyDeletes(ISilentEntityGraph Source, ISilentEntityGraph Dest)
        {
            foreach (Guid key in ((ISilentEntityGraphInternal)Source).Deletes.Keys)
            {
                ((ISilentEntityGraphInternal)Dest).Deletes.Add(key, ((ISilentEntityGraphInternal)Source).Deletes[key]);
            }
        }

        /// <summary>
        /// Lets internal code set the manager on a top-level graph, which the constructors do not
        /// do.
        /// </summary>
        IGraphManager IEntityGraphInternal.GraphManager
        {
            get { return this.GraphManager; }
            set { this.GraphManager = value; }
        }
        #endregion Constructors

        #region Methods

        #region StartGraph and related

        private void CreateStartSavepoint()
        {
            ((ISilentEntityGraphInternal)RootEntity.EntityGraph).IsSavePointGraph = true;
            // A fresh adapter instance is created for each operation, so storing and reading the
            // savepoint meet only through storage that instances of TSavepointCacheAdapter share.
            CacheAdapterBase cacheAdapter = (TSavepointCacheAdapter)Activator.CreateInstance(typeof(TSavepointCacheAdapter));
            // A savepoint that was never read is dropped before the next one takes its place.
            if (_startGraph == null) cacheAdapter.RemoveCachedItem(StartGraphCacheKey.ToString());
            // A new key each time keeps an older savepoint from being returned after Apply takes a
            // new one.
            StartGraphCacheKey = Guid.NewGuid();
            IGraphManagedEntity SavepointEntity = (IGraphManagedEntity)TorleVio.Framework.Support.Serialization.CloneHelper.CloneObjectBinary(RootEntity);

            cacheAdapter.CacheObject(StartGraphCacheKey.ToString(), SavepointEntity);
            // Resetting here makes the next StartGraph read fetch this new savepoint rather than
            // the previous one.
            _startGraph = null;
        }

        /// <summary>
        /// Reading removes the entry, so the savepoint can be fetched from the cache only once;
        /// StartGraph keeps the result for later reads.
        /// </summary>
        private SilentEntityGraph ExtractStartSavepointFromCacheAdapter()
        {
            // Get the savepoint entity (RootEntity at the beginning of this graph) from the cache
            // adapter, and remove the entry from the cache.
            string SavepointKey = StartGraphCacheKey.ToString();
            TSavepointCacheAdapter cacheAdapter = (TSavepointCacheAdapter)Activator.CreateInstance(typeof(TSavepointCacheAdapter));
            IGraphManagedEntity SavepointEntity = (IGraphManagedEntity)cacheAdapter.GetCachedItem(SavepointKey);
            cacheAdapter.RemoveCachedItem(SavepointKey);

            return new SilentEntityGraph(SavepointEntity);
        }

        /// <summary>
        /// StartSavepoint is a copy of the RootEntity of every EntityGraph, when it is opened, at the time the graph is opened
        /// EndSavepoint is at .Apply() time.
        /// </summary>
        public SilentEntityGraph StartGraph
        {
            get
            {
                // The first read after each savepoint pulls it out of the cache, and later reads reuse it.
                if (_startGraph == null)
                    _startGraph = ExtractStartSavepointFromCacheAdapter();

                return _startGraph;
            }
            private set
            {
                _startGraph = value;
            }
        }

        #endregion

        #region CreateChildGraph

        public IEntityGraph OpenChildGraph()
        {
            return OpenChildGraph(this.RootEntity);
        }

        /// <summary>
        /// Unlike the other overload, the new entity is used as is, without cloning, and
        /// ReviveParentGraphAfterChildBranchCompleted is not raised.
        /// </summary>
        public IEntityGraph OpenChildGraph(GraphMergePointArgs newEntityMergePointArgs, IGraphManagedEntity argNewRootEntityNotYetInParentGraph)
        {
            IEntityGraph childGraph = new EntityGraph<TSavepointCacheAdapter>(argNewRootEntityNotYetInParentGraph, this, newEntityMergePointArgs);
            ((IEntityGraphInternal)childGraph).MergePointArgs = newEntityMergePointArgs;
            this.ChildGraphs.Add(childGraph);
            return childGraph;
        }

        /// <summary>
        /// The child works on a clone of the entity's graph, so its edits do not reach this graph
        /// until the child's Apply merges them.
        /// </summary>
        public IEntityGraph OpenChildGraph(IGraphManagedEntity argNewRootEntity)
        {
            if (!GetAllEntitiesInGraph().Contains(argNewRootEntity))
            {
                throw new Exception("New RootEntity must be in Current Graph!");
            }

            IGraphManagedEntity ChildRootEntity = CloneHelper.CloneEntityGraph(argNewRootEntity);

            EntityGraph<TSavepointCacheAdapter> childGraph = new EntityGraph<TSavepointCacheAdapter>(ChildRootEntity, this);

            this.ChildGraphs.Add(childGraph);

            if (ReviveParentGraphAfterChildBranchCompleted != null)
                ReviveParentGraphAfterChildBranchCompleted(this, new EventArgs());

            return childGraph;
        }
        #endregion CreateChildGraph

        /// <summary>
        /// Raised only by OpenChildGraph(IGraphManagedEntity), after the child has been registered.
        /// </summary>
        public event EventHandler ReviveParentGraphAfterChildBranchCompleted;

        /// <summary>
        /// Merges the changes of this graph into the parent graph
        /// and starts a new savepoint.
        /// </summary>
        public void Apply()
        {
            // A graph without a parent skips merging and keeps its deletes for SaveToWork, but it
            // takes a new savepoint.
            if (ParentGraph != null)
            {
                switch (MergeType)
                {
                    case GraphMergeType.MergeDifferences:
                        // The chosen base decides what counts as a change. Against the parent, the
                        // diff also covers edits the parent made since the child opened. Against
                        // StartGraph, it covers only this child's own edits.
                        ISilentEntityGraph graphToDiffAgainst = GetGraphToDiffAgainst();
                        GraphDiffAnalyzer diff = new GraphDiffAnalyzer(graphToDiffAgainst, this);

                        // Diffed against the start graph, the parent keeps its own changes and may
                        // rightly differ from this graph after the merge.
                        GraphMerger merger = new GraphMerger();
                        merger.Merge(this.ParentGraph, diff, graphToDiffAgainst == ParentGraph);
                        break;

                    case GraphMergeType.MergePoint:
                        // Attaches the root to its parent entity through the stored relation.
                        // Switching to MergeDifferences makes later Applies diff like an ordinary
                        // child.
                        LLBLGenCommon.SetRelatedEntity(MergePointArgs.StartEntityInParent, RootEntity, MergePointArgs.RelationToAddNewEntityTo);
                        MergeType = GraphMergeType.MergeDifferences;
                        MergePointArgs = null;

                        CopyDeletes(this, ParentGraph);
                        break;
                }
            }

            // A child clears its deletes after merging so the next Apply does not send them again.
            if (ParentGraph != null) Deletes.Clear();
            // Later diffs against StartGraph then start from the state after this Apply, so
            // already-merged changes are not merged twice.
            CreateStartSavepoint();

            IsDirtyDuringThisGraph = false;

            OnGraphChanged();
        }

        /// <summary>
        /// Closes without children, which throws if any child graph is still open.
        /// </summary>
        public void Close(GraphCloseMethod myCloseMethod)
        {
            Close(myCloseMethod, false);
        }

        public void Close(GraphCloseMethod myCloseMethod, bool AlsoCloseChildren)
        {
            if (AlsoCloseChildren == false)
            {
                // The check runs before any Apply, so a failed Close leaves the graph open and
                // unchanged.
                if (ChildGraphs.Count > 0)
                    throw new Exception("Cannot Close EntityGraph because there are Child EntityGraphs still Open!");
            }
            else
            {
                throw new NotImplementedException("AlsoCloseChildren = True not yet implemented.");
            }

            switch (myCloseMethod)
            {
                // Cancel merges nothing; the child's edits are lost with its cloned entities.
                case GraphCloseMethod.Cancel:
                    break;
                case GraphCloseMethod.Apply:
                    Apply();
                    break;
            }
            // Dispose also detaches from the parent, so disposing without Close detaches as well.
            if (ParentGraph != null)
            {
                ParentGraph.ChildGraphs.Remove(this);
            }
            this.Dispose();
        }

        /// <summary>
        /// The switch reads GraphManager, so it relies on the parent chain having a manager.
        /// AllowConflictsFirstWriteWins diffs against this graph's own savepoint; every other mode
        /// diffs against the parent.
        /// </summary>
        private ISilentEntityGraph GetGraphToDiffAgainst()
        {
            switch (this.GraphManager.ConcurrencyMode)
            {
                case GraphConcurrencyMode.RejectChangesIfServerVersionHasChangedFirstWriteWins:
                    return ParentGraph;
                case GraphConcurrencyMode.AllowConflictsFirstWriteWins:
                    return StartGraph;
                default:
                    return ParentGraph;
            }
        }

        /// <summary>
        /// Returns true when myChildInQuestion is below myEntity at any depth. An entity with no
        /// children has no key and gives false.
        /// </summary>
        public bool isChildOf(IGraphManagedEntity myEntity, IGraphManagedEntity myChildInQuestion)
        {
            FillRelationDictionaries();
            return myChildDictionary.ContainsKey(myEntity) && myChildDictionary[myEntity].Contains(myChildInQuestion);
        }

        /// <summary>
        /// Returns true when myParentInQuestion is above myEntity at any depth. A root entity gets
        /// no key and gives false.
        /// </summary>
        public bool isParentOf(IGraphManagedEntity myEntity, IGraphManagedEntity myParentInQuestion)
        {
            FillRelationDictionaries();
            return myParentDictionary.ContainsKey(myEntity) && myParentDictionary[myEntity].Contains(myParentInQuestion);
        }

        /// <summary>
        /// Fills both dictionaries from the graph as it is now: every entity below an entity, at
        /// any depth, and every entity above it.
        /// </summary>
        private void FillRelationDictionaries()
        {
            myChildDictionary.Clear();
            myParentDictionary.Clear();
            foreach (IGraphManagedEntity myEntity in GetAllEntitiesInGraph())
                AddDescendants(myEntity, myEntity);
        }

        /// <summary>
        /// Walks every child collection below myEntity and records each reached entity under
        /// myAncestor. For A→B→C, the outer loop's call for A records B and C, and its call for B
        /// records C, so children[A]={B,C} and parents[C]={A,B}.
        /// </summary>
        private void AddDescendants(IGraphManagedEntity myAncestor, IGraphManagedEntity myEntity)
        {
            foreach (IEnumerable myChildren in LLBLGenCommon.GetChildEntities(myEntity).Values)
            {
                // Child collections that are null are skipped rather than enumerated.
                if (myChildren == null) continue;
                foreach (IGraphManagedEntity myChild in myChildren)
                {
                    if (!myChildDictionary.ContainsKey(myAncestor)) myChildDictionary.Add(myAncestor, new List<IGraphManagedEntity>());
                    if (!myParentDictionary.ContainsKey(myChild)) myParentDictionary.Add(myChild, new List<IGraphManagedEntity>());
                    // Skipping children already recorded for this ancestor stops endless recursion
                    // on shared or cyclic relations. In a cycle A→B→A, A is recorded as its own
                    // descendant.
                    if (myChildDictionary[myAncestor].Contains(myChild)) continue;
                    myChildDictionary[myAncestor].Add(myChild);
                    myParentDictionary[myChild].Add(myAncestor);
                    AddDescendants(myAncestor, myChild);
                }
            }
        }

        /// <summary>
        /// The delete event fires only on the first mark of an entity. The base call still runs for
        /// repeated marks.
        /// </summary>
        public override void MarkForDelete(IGraphManagedEntity myEntity)
        {
            bool alreadyDeleted = Deletes.ContainsKey(myEntity.ObjectID);

            if (alreadyDeleted == false)
            {
                GraphActionDeleteChangeArgs e = new GraphActionDeleteChangeArgs(myEntity, EntityGraphDeleteActionType.Delete);
                GraphObserver.FireEventEntityDeleteChanged(e);
            }

            base.MarkForDelete(myEntity);
        }

        /// <summary>
        /// Does nothing for an entity that is not marked; otherwise it removes the mark and reports
        /// an Undelete.
        /// </summary>
        public void UnMarkForDelete(IGraphManagedEntity myEntity)
        {
            if (Deletes.ContainsKey(myEntity.ObjectID))
            {
                Deletes.Remove(myEntity.ObjectID);

                GraphActionDeleteChangeArgs e = new GraphActionDeleteChangeArgs(myEntity, EntityGraphDeleteActionType.Undelete);
                GraphObserver.FireEventEntityDeleteChanged(e);
            }
        }

        #region GraphChanged
        /// <summary>
        /// Set to true by any observed change, and reset to false at construction and after every
        /// Apply.
        /// </summary>
        public bool IsDirtyDuringThisGraph { get; private set; }

        private void OnGraphChanged(bool changeIsDirty)
        {
            IsDirtyDuringThisGraph = changeIsDirty;
            OnGraphChanged();
        }

        private void OnGraphChanged()
        {
            if (GraphChanged != null)
                GraphChanged(this, new EventArgs());
        }

        private void ParentChangedHandler(object sender, GraphActionParentChangedArgs e)
        {
            OnGraphChanged(true);
        }

        private void FieldChangedHandler(object sender, GraphActionFieldChangedArgs e)
        {
            OnGraphChanged(true);
        }

        private void ChildAddedHandler(object sender, GraphActionCollectionChangedArgs e)
        {
            OnGraphChanged(true);
        }
        private void ChildRemovedHandler(object sender, GraphActionCollectionChangedArgs e)
        {
            OnGraphChanged(true);
        }
        /// <summary>
        /// Forwards the observer's GraphActionDeleteChangeArgs unchanged to EntityDeleteChanged
        /// subscribers, after marking the graph dirty.
        /// </summary>
        private void EntityDeleteChangedHandler(object sender, GraphActionDeleteChangeArgs e)
        {
            OnGraphChanged(true);
            if (EntityDeleteChanged != null)
                EntityDeleteChanged(this, e);
        }
        #endregion GraphChanged

        #region IEntityGraphInternal  - Hidden (explicit) interface implementation
        GraphMergePointArgs IEntityGraphInternal.MergePointArgs
        {
            get { return MergePointArgs; }
            set { MergePointArgs = value; }
        }
        #endregion
             
        #region IDisposable Members

        private bool disposedValue = false; // To detect redundant calls

        /// <summary>
        /// After disposal, ChildGraphs, GraphObserver and the other properties are null, so further
        /// calls such as Apply or OpenChildGraph fail.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposedValue)
            {
                if (disposing)
                {
                    if (ParentGraph != null)
                        ParentGraph.ChildGraphs.Remove(this);

                    // Stops the observer before clearing references, so changes to the entities no
                    // longer mark this graph dirty.
                    GraphObserver.StopListening();
                    ChildGraphs = null;
                    GraphManager = null;
                    GraphObserver = null;
                    GraphHistory = null;
                    ParentGraph = null;
                    // An unread savepoint leaves the cache with the graph.
                    if (_startGraph == null) ((CacheAdapterBase)Activator.CreateInstance(typeof(TSavepointCacheAdapter))).RemoveCachedItem(StartGraphCacheKey.ToString());
                    StartGraph = null;
                }
            }
            // The flag is set even for a call with disposing false, which then releases nothing.
            this.disposedValue = true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        #endregion Methods

    }
}
