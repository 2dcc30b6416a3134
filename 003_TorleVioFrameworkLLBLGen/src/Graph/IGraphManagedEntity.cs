/*
 * Marks an editable entity that holds a reference to the graph tracking it; GraphObserver sets
 * that reference and clears it.
 */
using TorleVio.Framework.LLBLGen.Graph;
using SD.LLBLGen.Pro.ORMSupportClasses;
using System.ComponentModel;

namespace TorleVio.Framework.LLBLGen.Graph
{
    public interface IGraphManagedEntity : IEntityCore, IEditableObject
    {
        ISilentEntityGraph EntityGraph { get; set; }
    }
}
