/*
 * Extends the parent-change event data with how the change came about, as an
 * LLBLGenCommon.EntityDataSourceSpecification value.
 */
using System.Collections.Generic;
using SD.LLBLGen.Pro.ORMSupportClasses;

namespace TorleVio.Framework.LLBLGen.old
{
    public class ParentChangedEventArgs : ParentChangedEventArgsBase
    {
        private LLBLGenCommon.EntityDataSourceSpecification myChangeMethod;
        public LLBLGenCommon.EntityDataSourceSpecification ParentChangedMethod { get { return myChangeMethod; } }

        /// <summary>
        /// Forwards the root, the relation, and the old and new parents and keys to the base class,
        /// and keeps only the change method itself.
        /// </summary>
        public ParentChangedEventArgs(IEntityCore argRootEntity, IEntityRelation argRootToParentRelation, IList<IEntityFieldCore> argOldForeignKeys, IEntityCore argOldParent, IList<IEntityFieldCore> argNewForeignKeys, IEntityCore argNewParent, LLBLGenCommon.EntityDataSourceSpecification argChangeMethod) : base(argRootEntity, argRootToParentRelation, argOldForeignKeys, argOldParent, argNewForeignKeys, argNewParent)
        {
            myChangeMethod = argChangeMethod;
        }
    }
}
