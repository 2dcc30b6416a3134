/*
 * Event arguments reporting that a managed entity's graph size contracted.
 */
using TorleVio.Framework.LLBLGen.Graph;

namespace TorleVio.Framework.LLBLGen.Graphs
{
    public class GraphActionSizeContractedArgs : GraphActionSizeChangedArgsBase
    {
        /// <summary>
        /// The change type is always Contracted; only the entity varies.
        /// </summary>
        public GraphActionSizeContractedArgs(IGraphManagedEntity argEntity)
            : base(argEntity, EntityGraphSizeChangedType.Contracted)
        {
        }
    }
}
