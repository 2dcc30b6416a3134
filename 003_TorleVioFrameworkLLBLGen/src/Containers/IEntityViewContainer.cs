/*
 * Declares a wrapper around an entity view that can be enumerated, exposes the view's filter,
 * sorter and data-change action, gives indexed access to its entities, projects them into a
 * DataTable and converts them back to an entity collection.
 */
using System.Collections.Generic;
using System.Data;
using SD.LLBLGen.Pro.ORMSupportClasses;

namespace TorleVio.Framework.LLBLGen.Containers
{
    public interface IEntityViewContainer : System.Collections.IEnumerable
    {
        object EntityView { get; }
        void CreateProjection(List<IEntityPropertyProjector> projectors, DataTable destination);
        IEntityCollectionCore RelatedCollection { get; }
        IPredicate Filter { get; set; }
        PostCollectionChangeAction DataChangeAction { get; set; }
        ISortExpression Sorter { get; set; }
        int IndexOf(IEntityCore value);
        int Count { get; }
        IEntityCollectionCore ToEntityCollection();
        IEntityCore Item(int index);
    }
}
