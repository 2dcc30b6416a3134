using SD.LLBLGen.Pro.ORMSupportClasses;

namespace TorleVio.Framework.LLBLGen.Graph.NestedRelations
{
    /// <summary>
    /// A relation generated for inclusion on a NestedRelations path
    /// </summary>
    public abstract class NestedRelationBase
        : INestedRelation
        , INestedRelationInternal
    {
        private IEntityRelation _relation;
        private INestedRelations _subPath;

        /// <summary>
        /// Internal so that relations are built by NestedRelationsBase.Add, which sets Relation and
        /// SubPath afterwards.
        /// </summary>
        internal NestedRelationBase()
        {

        }

        /// <summary>
        /// Create a new instance of NestedRelation
        /// </summary>
        /// <param name="relation">Relation value initial setting</param>
        protected NestedRelationBase(IEntityRelation relation)
        {
            this._relation = relation;
        }

        /// <summary>
        /// Get the relation associated with this nested relation
        /// </summary>
        public IEntityRelation Relation 
        { 
          get 
            { 
                return this._relation;
            } 
        }

        /// <summary>
        /// Write access is kept on the internal interface, so outside code can read Relation but
        /// not replace it.
        /// </summary>
        IEntityRelation INestedRelationInternal.Relation
        {
            set
            {
                this._relation = value;
            }
        }

        /// <summary>
        /// Null if this instance was built through the protected constructor and never given a
        /// subpath.
        /// </summary>
        INestedRelations INestedRelation.SubPath
        {
            get { return this._subPath; }
        }

        INestedRelations INestedRelationInternal.SubPath
        {
            set { this._subPath = value; }
        }

        /// <summary>
        /// Get the subpath associated with this nested relation
        /// </summary>
        protected INestedRelations SubPath
        {
            get { return this._subPath; }
        }
    }
}
