using System;
using System.Collections.Generic;
using SD.LLBLGen.Pro.ORMSupportClasses;
using TorleVio.Framework.LLBLGen.Graph;

namespace TorleVio.Framework.LLBLGen.Graphs
{
    /// <summary>
    /// Describes a Relation change.
    /// </summary>
    public abstract class GraphActionRelationChangedArgsBase : EventArgs, IEntityGraphAction
    {
        /// <summary>
        /// The kind of relation that was changed for this event.
        /// </summary>
        public IEntityRelation RelationToEndEntity { get; private set; }

        /// <summary>
        /// The start of the Relation
        /// </summary>
        public IGraphManagedEntity StartEntity { get; private set; }

        /// <summary>
        /// The end (if applicable).
        /// </summary>
        public IGraphManagedEntity EndEntity { get; private set; }

        /// <summary>
        /// EndEntity may be null. The by-ID parent constructor always passes null here.
        /// </summary>
        public GraphActionRelationChangedArgsBase(IGraphManagedEntity argStartEntity, IEntityRelation argRelationToEndEntity, IGraphManagedEntity argEndEntity)
        {
            RelationToEndEntity = argRelationToEndEntity;
            StartEntity = argStartEntity;
            EndEntity = argEndEntity;
        }

        #region IEntityGraphAction Members

        /// <summary>
        /// Merging a list of actions finds its target through this value. The start entity, not the
        /// end entity, is the one each action applies to.
        /// </summary>
        IGraphManagedEntity IEntityGraphAction.AppliesToEntity
        {
            get { return this.StartEntity; }
        }
        #endregion
    }

    /// <summary>
    /// Describes the changing of a Parent property.
    /// </summary>
    public class GraphActionParentChangedArgs : GraphActionRelationChangedArgsBase
    {
        /// <summary>
        /// The old parent being replaced.
        /// </summary>
        public IGraphManagedEntity OldEndEntity { get; private set; }

        /// <summary>
        /// How the change is done.   By entity, or by ID (Foreign key field values)
        /// </summary>
        public LLBLGenCommon.EntityDataSourceSpecification ChangeMethod { get; private set; }

        /// <summary>
        /// These are set only by the by-ID constructor. After the by-entity constructor both lists
        /// stay null.
        /// </summary>
        public IList<IEntityFieldCore> ForeignKeys { get; private set; }
        public IList<IEntityFieldCore> OldForeignKeys { get; private set; }

        /// <summary>
        /// Constructor, used for when the 'set relation by entity' technique is used, and entity objects are changed
        /// </summary>
        /// <param name="argStartEntity"></param>
        /// <param name="argRelationToEndEntity"></param>
        /// <param name="argEndEntity"></param>
        /// <param name="argOldEndEntity"></param>
        public GraphActionParentChangedArgs(IGraphManagedEntity argStartEntity, IEntityRelation argRelationToEndEntity, IGraphManagedEntity argEndEntity, IGraphManagedEntity argOldEndEntity) : base(argStartEntity, argRelationToEndEntity, argEndEntity)
        {
            // ForeignKeys and OldForeignKeys stay null here, so ForeignKey and OldForeignKey
            // cannot be read for this kind of change.
            OldEndEntity = argOldEndEntity;
            ChangeMethod = LLBLGenCommon.EntityDataSourceSpecification.ByEntity;
        }

        /// <summary>
        /// Constructor, used for when the 'set relation by ID', aka, by foreign key, is used, and the FK fields are mutated.
        /// </summary>
        /// <param name="argStartEntity"></param>
        /// <param name="argRelationToEndEntity"></param>
        /// <param name="argForeignKeys"></param>
        /// <param name="argOldForeignKeys"></param>
        public GraphActionParentChangedArgs(IGraphManagedEntity argStartEntity, IEntityRelation argRelationToEndEntity, IList<IEntityFieldCore> argForeignKeys, IList<IEntityFieldCore> argOldForeignKeys) : base(argStartEntity, argRelationToEndEntity, null)
        {
            // EndEntity and OldEndEntity are null here. The merger writes these key values onto
            // the entity instead of setting a parent entity.
            ChangeMethod = LLBLGenCommon.EntityDataSourceSpecification.ByID;
            ForeignKeys = argForeignKeys;
            OldForeignKeys = argOldForeignKeys;
        }

        /// <summary>
        /// For single foreign key related entities, this is a helper.
        /// </summary>
        public IEntityFieldCore ForeignKey
        {
            // Returns only the first field of a composite key. Throws when the list is null (a
            // by-entity change) or empty.
            get { return ForeignKeys[0]; }
        }

        /// <summary>
        /// For single foreign key related entities, this is a helper.
        /// </summary>
        public IEntityFieldCore OldForeignKey
        {
            get { return OldForeignKeys[0]; }
        }
    }

    /// <summary>
    /// Describes the adding or removing of a child in a collection.
    /// </summary>
    public class GraphActionCollectionChangedArgs : GraphActionRelationChangedArgsBase
    {


        /// <summary>
        /// The collection involved in the change.
        /// </summary>
        public IEntityCollectionCore Collection { get; private set; }

        /// <summary>
        /// Intenral, the type of the action.
        /// </summary>
        public LLBLGenCommon.SimpleAddRemoveType ActionType { get; private set; }

        /// <summary>
        /// Construct for an Add or Remove action.
        /// </summary>
        /// <param name="argStartEntity"></param>
        /// <param name="argRelationToEndEntity"></param>
        /// <param name="argEndEntity"></param>
        /// <param name="argCollection"></param>
        /// <param name="argActionType"></param>
        public GraphActionCollectionChangedArgs(IGraphManagedEntity argStartEntity, IEntityRelation argRelationToEndEntity, IGraphManagedEntity argEndEntity,IEntityCollectionCore argCollection, LLBLGenCommon.SimpleAddRemoveType argActionType) : base(argStartEntity, argRelationToEndEntity, argEndEntity)
        {
            // Only Add and Remove are acted on when merging. Any other ActionType value is
            // ignored.
            Collection = argCollection;
            ActionType = argActionType;
        }
    }
}
