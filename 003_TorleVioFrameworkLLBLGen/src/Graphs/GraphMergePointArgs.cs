using System;
using SD.LLBLGen.Pro.ORMSupportClasses;


namespace TorleVio.Framework.LLBLGen.Graphs
{
    /// <summary>
    /// Names where a new entity is to be inserted: the entity holding the target collection and the
    /// relation that selects that collection.
    /// </summary>
    public class GraphMergePointArgs : EventArgs
    {
        IEntityCore myStartEntityInParent = null;
        /// <summary>
        /// StartEntityInParent is the Entity that has the new item to be added inside one of its Graph RelatedEntityCollections
        /// </summary>
        public IEntityCore StartEntityInParent
        {
            get { return myStartEntityInParent; }
            // Set only through the constructor, so the merge point cannot change after creation.
            private set { myStartEntityInParent = value; }
        }

        IEntityRelation myRelationToAddNewEntityTo = null;
        /// <summary>
        /// This is the relation to define where in the collectionInParent our child will be added too
        /// </summary>
        public IEntityRelation RelationToAddNewEntityTo
        {
            get { return myRelationToAddNewEntityTo; }
            private set { myRelationToAddNewEntityTo = value; }
        }

        public GraphMergePointArgs(IEntityCore startEntityInParent, IEntityRelation relationToAddNewEntityTo)
        {
            StartEntityInParent = startEntityInParent;
            RelationToAddNewEntityTo = relationToAddNewEntityTo;
        }
    }
}
