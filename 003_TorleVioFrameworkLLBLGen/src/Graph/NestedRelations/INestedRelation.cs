using SD.LLBLGen.Pro.ORMSupportClasses;

namespace TorleVio.Framework.LLBLGen.Graph.NestedRelations
{
    /// <summary>
    /// One step in a relation path: a relation plus the nested path continuing from it.
    /// </summary>
    public interface INestedRelation
    {
        /// <summary>
        /// Gets the relation.
        /// </summary>
        /// <value>The relation.</value>
        IEntityRelation Relation { get; }

        /// <summary>
        /// Gets the sub path.
        /// </summary>
        /// <value>The sub path.</value>
        INestedRelations SubPath { get; }
    }
    /// <summary>
    /// Write side of INestedRelation, kept internal so only this assembly can set the relation and
    /// sub path.
    /// </summary>
    internal interface INestedRelationInternal
    {
        /// <summary>
        /// Sets the relation.
        /// </summary>
        /// <value>The relation.</value>
        IEntityRelation Relation { set; }

        /// <summary>
        /// Sets the sub path.
        /// </summary>
        /// <value>The sub path.</value>
        INestedRelations SubPath { set; }
    }
}
