/*
 * Immutable event data that pairs a graph-managed entity with an EntityGraphDeleteActionType value
 * and exposes that entity to IEntityGraphAction consumers through AppliesToEntity.
 */
using System;
using TorleVio.Framework.LLBLGen.Graph;

namespace TorleVio.Framework.LLBLGen.Graphs
{
    public class GraphActionDeleteChangeArgs : EventArgs, IEntityGraphAction
    {
        public IGraphManagedEntity Entity { get; private set; }
        public EntityGraphDeleteActionType ActionType { get; private set; }
        public GraphActionDeleteChangeArgs(IGraphManagedEntity argEntity, EntityGraphDeleteActionType argDeleteAction)
        {
            Entity = argEntity;
            ActionType = argDeleteAction;
        }

        IGraphManagedEntity IEntityGraphAction.AppliesToEntity
        {
            get { return Entity; }
        }
    }
}
