/*
 * A collection of NestedCascadeDelete entries: Add creates each entry through the base Add, then
 * sets FetchBeforeDelete, which defaults to true.
 */
using SD.LLBLGen.Pro.ORMSupportClasses;

namespace TorleVio.Framework.LLBLGen.Graph.NestedRelations
{
    public class NestedCascadeDeletes : NestedRelationsBase<NestedCascadeDelete>
    {
        public NestedCascadeDelete Add(IEntityRelation relation) { return this.Add(relation, true); }
        public NestedCascadeDelete Add(IEntityRelation relation, bool fetchBeforeDelete)
        {
            NestedCascadeDelete created = base.Add(relation);
            created.FetchBeforeDelete = fetchBeforeDelete;

            return created;
        }
    }
}
