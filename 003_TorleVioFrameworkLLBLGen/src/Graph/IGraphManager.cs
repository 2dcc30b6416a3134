/*
 * Declares the manager of a graph tree. It exposes the root graph and the concurrency mode, and it
 * writes the graph's entities into a unit of work. Overloads cover the wrapper container and both
 * LLBLGen unit-of-work types, each taking refetch and recursive flags.
 */
using TorleVio.Framework.LLBLGen.Graph;
using TorleVio.Framework.LLBLGen.Graphs;
using TorleVio.Framework.LLBLGen.Containers;
using SD.LLBLGen.Pro.ORMSupportClasses;


namespace TorleVio.Framework.LLBLGen.Graph
{
    public interface IGraphManager
    {
        GraphConcurrencyMode ConcurrencyMode { get; }
        IEntityGraph RootGraph { get; }
        void SaveToWork(IUnitOfWorkContainer myWork, bool refetch, bool recursive);
        void SaveToWork(UnitOfWork2 myWork, bool refetch, bool recursive);
        void SaveToWork(UnitOfWork myWork, bool refetch, bool recursive);
    }
}
