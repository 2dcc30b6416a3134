/*
 * Gives code inside the assembly setters for a graph's merge-point arguments and for its graph
 * manager, which IEntityGraph exposes only for reading.
 */
using TorleVio.Framework.LLBLGen.Graph;
using TorleVio.Framework.LLBLGen.Graphs;

namespace TorleVio.Framework.LLBLGen.Graph
{
    internal interface IEntityGraphInternal
    {
        GraphMergePointArgs MergePointArgs { get; set; }
        IGraphManager GraphManager { get; set; }
    }
}
