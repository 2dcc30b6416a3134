/*
 * Holds NestedLock items, each added from an LLBLGen entity relation through the shared base
 * collection.
 */
using SD.LLBLGen.Pro.ORMSupportClasses;

namespace TorleVio.Framework.LLBLGen.Graph.NestedRelations
{
    public class NestedLocks : NestedRelationsBase<NestedLock>
    {
        public new NestedLock Add(IEntityRelation relation)
        {
            return base.Add(relation);
        }
    }
}
