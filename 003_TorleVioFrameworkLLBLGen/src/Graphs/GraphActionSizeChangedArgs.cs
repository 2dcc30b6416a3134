/*
 * Immutable event data that pairs a graph-managed entity with an EntityGraphSizeChangedType value
 * and exposes the entity through IEntityGraphAction. A derived class fixes the type to Expanded.
 */
using System;
using TorleVio.Framework.LLBLGen.Graph;

namespace TorleVio.Framework.LLBLGen.Graphs
{
    public class GraphActionSizeChangedArgsBase : EventArgs, IEntityGraphAction
    {
        public IGraphManagedEntity Entity { get; private set;}
        public EntityGraphSizeChangedType GraphSizeChangedType { get; private set; }
        public GraphActionSizeChangedArgsBase(IGraphManagedEntity argEntity, EntityGraphSizeChangedType argGraphSizeChangedType)
        {
            Entity = argEntity;
            GraphSizeChangedType = argGraphSizeChangedType;
        }

        IGraphManagedEntity IEntityGraphAction.AppliesToEntity
        {
            get { return Entity; }
        }
    }

    /// <summary>
    /// Only the entity is supplied, because the base constructor always receives
    /// EntityGraphSizeChangedType.Expanded.
    /// </summary>
    public class GraphActionSizeExpandedArgs : GraphActionSizeChangedArgsBase
    {
        public GraphActionSizeExpandedArgs(IGraphManagedEntity argEntity)
            : base(argEntity, EntityGraphSizeChangedType.Expanded)
        {
        }
    }
}
