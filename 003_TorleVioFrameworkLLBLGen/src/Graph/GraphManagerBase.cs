/*
 * Queues an entity graph's pending changes into a unit of work: the root entity is added for save
 * first, then the graph's recorded deletes are handed to a DeleteCommitOrder resolver, which adds
 * them to the work. Overloads for UnitOfWork and UnitOfWork2 wrap each in a UnitOfWorkContainer,
 * so both kinds of work go through one container-based path.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using SD.LLBLGen.Pro.ORMSupportClasses;
using TorleVio.Framework.Caching;
using TorleVio.Framework.LLBLGen.Containers;
using TorleVio.Framework.Support.Collections;
using TorleVio.Framework.LLBLGen.Graph;

namespace TorleVio.Framework.LLBLGen.Graph
{
    public class GraphManagerBase
    {

        #region LLBLGen Integration

        public static void SaveGraphToWork(ISilentEntityGraph myGraph, IUnitOfWorkContainer myWork, bool refetch, bool recursive)
        {
            // Add the root entity to the work.
            myWork.AddForSave(myGraph.RootEntity, refetch, recursive);

            // Add known deletes to the work.
            AddDeletesToWork(myGraph, myWork);
        }
        public static void SaveGraphToWork(ISilentEntityGraph myGraph, UnitOfWork myWork, bool refetch, bool recursive)
        {
            SaveGraphToWork(myGraph, new UnitOfWorkContainer<UnitOfWork>(myWork), refetch, recursive);
        }
        public static void SaveGraphToWork(ISilentEntityGraph myGraph, UnitOfWork2 myWork, bool refetch, bool recursive)
        {
            SaveGraphToWork(myGraph, new UnitOfWorkContainer<UnitOfWork2>(myWork), refetch, recursive);
        }
        private static void AddDeletesToWork(ISilentEntityGraph myGraph, IUnitOfWorkContainer myWork)
        {
            // The graph's delete list is cast to the non-generic IList and then adapted to
            // IEntityCore items before ordering.
            IList<IEntityCore> entitiesToDelete = ListAdapter<IEntityCore>.Convert((IList)myGraph.GetEntitiesToDelete());

            // The resolver is a local made on each call, so no ordering state from it carries over
            // between saves.
            DeleteCommitOrder Resolver = new DeleteCommitOrder();
            Resolver.AddDeletesToWork(myWork, entitiesToDelete);
        }

        #endregion
    }
}
