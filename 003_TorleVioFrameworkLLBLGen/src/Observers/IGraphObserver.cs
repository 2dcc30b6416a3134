/*
 * Internal contract for watching IGraphManagedEntity objects, added and removed one at a time,
 * with changes raised through five events whose delegate types are nested in Graphs.GraphObserver.
 */
using TorleVio.Framework.LLBLGen.Graph;

namespace TorleVio.Framework.LLBLGen.Observers
{
    interface IGraphObserver
    {
        void AddToObserver(IGraphManagedEntity myEntity);
        event Graphs.GraphObserver.CollectionChangedDelegate ChildAdded;
        event Graphs.GraphObserver.CollectionChangedDelegate ChildRemoved;
        event Graphs.GraphObserver.EntityDeleteChangedDelegate EntityDeleteChanged;
        event Graphs.GraphObserver.FieldChangedDelegate FieldChanged;
        event Graphs.GraphObserver.ParentChangedDelegate ParentChanged;
        void RemoveFromObserver(IGraphManagedEntity myEntity);
        IGraphManagedEntity RootEntity { get; }
    }
}
