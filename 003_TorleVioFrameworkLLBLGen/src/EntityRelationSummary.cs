/*
 * Plain data holder that bundles a relation with a field name, its direction, a data-source
 * specification and a sibling flag.
 */
using SD.LLBLGen.Pro.ORMSupportClasses;

namespace TorleVio.Framework.LLBLGen
{
    public class EntityRelationSummary
    {
        public IEntityRelation Relation;
        public string FieldName;
        public LLBLGenCommon.RelationDirection RelationType;
        public LLBLGenCommon.EntityDataSourceSpecification ParentChangedMethod;
        public bool isSibling = false;
    }
}
