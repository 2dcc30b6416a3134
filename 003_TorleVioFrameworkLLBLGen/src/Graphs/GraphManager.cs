/*
 * Owns a root EntityGraph built over a managed entity, with the savepoint cache adapter type given
 * as the generic argument, and a concurrency mode fixed at construction. Both constructors go
 * through NewCommon, which builds the graph and gives it a back-reference to this manager through
 * its internal interface. Saving accepts either unit-of-work type and wraps it in a container. It
 * refuses while any child graph is still open, then hands the root graph to the base
 * SaveGraphToWork.
 */
using System;
using SD.LLBLGen.Pro.ORMSupportClasses;
using TorleVio.Framework.LLBLGen.Containers;
using TorleVio.Framework.Caching;
using TorleVio.Framework.LLBLGen.Graph;
using TorleVio.Framework.Support.Collections;

namespace TorleVio.Framework.LLBLGen.Graphs
{
    public class GraphManager<TSavepointCacheAdapter> : GraphManagerBase, IGraphManager
        where TSavepointCacheAdapter : Caching.CacheAdapterBase
    {
        /// <summary>
        /// Only NewCommon sets this, so it is fixed for the manager's lifetime.
        /// </summary>
        public IEntityGraph RootGraph { get; private set; }

        public GraphConcurrencyMode ConcurrencyMode { get; private set; }
		
		public GraphManager(IGraphManagedEntity argRootEntityGraph) 
		{
			// With no mode given, the manager defaults to AllowConflictsLastWriteWins.
			NewCommon(argRootEntityGraph, GraphConcurrencyMode.AllowConflictsLastWriteWins);
		}
		
		public GraphManager(IGraphManagedEntity argRootEntityGraph , GraphConcurrencyMode argConcurrencyMode) {
			NewCommon(argRootEntityGraph, argConcurrencyMode);
		}

		private void NewCommon(IGraphManagedEntity argRootEntityGraph, GraphConcurrencyMode argConcurrencyMode)
		{
			ConcurrencyMode = argConcurrencyMode;
			// The graph is built before the back-reference is set, because the reference is
			// assigned onto this new instance.
			RootGraph = new EntityGraph<TSavepointCacheAdapter>(argRootEntityGraph);
            (RootGraph as IEntityGraphInternal).GraphManager = this;
		}

        #region LLBLGen Integration

        public void SaveToWork(UnitOfWork myWork, bool refetch, bool recursive)
        {
            this.SaveToWork(new UnitOfWorkContainer<UnitOfWork>(myWork), refetch, recursive);

        }
        public void SaveToWork(UnitOfWork2 myWork, bool refetch, bool recursive)
        {
            this.SaveToWork(new UnitOfWorkContainer<UnitOfWork2>(myWork), refetch, recursive);

        }
        public void SaveToWork(IUnitOfWorkContainer myWork, bool refetch, bool recursive)
        {
            // One open child graph makes Count 1 and throws before anything is added to the work.
            if (RootGraph.ChildGraphs.Count > 0) { throw new Exception("Cannot Save RootGraph, ChildGraphs are still open!"); }

            GraphManagerBase.SaveGraphToWork(RootGraph, myWork, refetch, recursive);
        }

        #endregion
    }


}
