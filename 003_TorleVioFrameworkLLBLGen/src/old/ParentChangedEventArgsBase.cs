/*
 * Stores the data for a parent-change event: the root entity, its relation to the parent, and the
 * old and new parents with their foreign-key field lists. It exposes them as read-only properties.
 * Values are kept exactly as passed, with no checks, so any of them may be null.
 */
using System;
using System.Collections.Generic;
using SD.LLBLGen.Pro.ORMSupportClasses;

namespace TorleVio.Framework.LLBLGen.old
{
    public abstract class ParentChangedEventArgsBase : EventArgs
    {
        protected IEntityCore myRootEntity;
        protected IEntityRelation myRelation;
        protected IEntityCore myOldParent;
        protected IEntityCore myNewParent;

        protected IList<IEntityFieldCore> myOldForeignKeys;
        protected IList<IEntityFieldCore> myNewForeignKeys;
        
        protected ParentChangedEventArgsBase(IEntityCore argRootEntity, IEntityRelation argRootToParentRelation, IList<IEntityFieldCore> argOldForeignKeys, IEntityCore argOldParent, IList<IEntityFieldCore> argNewForeignKeys, IEntityCore argNewParent)
        {
            myRootEntity = argRootEntity;
            myRelation = argRootToParentRelation;

            myOldForeignKeys = argOldForeignKeys;
            myOldParent = argOldParent;

            myNewForeignKeys = argNewForeignKeys;
            myNewParent = argNewParent;
        }

        public IEntityCore RootEntity { get { return myRootEntity; } }
        public IEntityRelation RootToParentRelation { get { return myRelation; } }

        /// <summary>
        /// Returns the first old foreign-key field, which suits single-field keys. It fails when
        /// the list is null or empty.
        /// </summary>
        public IEntityFieldCore OldForeignKey { get { return myOldForeignKeys[0]; } }
        public IList<IEntityFieldCore> OldForeignKeys { get { return myOldForeignKeys; } }

        /// <summary>
        /// Same as OldForeignKey for the new key; the other fields of a composite key are reachable
        /// only through NewForeignKeys.
        /// </summary>
        public IEntityFieldCore NewForeignKey { get { return myNewForeignKeys[0]; } }
        public IList<IEntityFieldCore> NewForeignKeys { get { return myNewForeignKeys; } }

        public IEntityCore OldParent { get { return myOldParent; } }
        public IEntityCore NewParent { get { return myNewParent; } }
    }
}
