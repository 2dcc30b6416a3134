/*
 * Reuses the parent-change event data unchanged for a parent entity that was loaded, so handlers
 * can tell this case apart from ParentChangedEventArgs by its type.
 */
using System.Collections.Generic;
using SD.LLBLGen.Pro.ORMSupportClasses;


namespace TorleVio.Framework.LLBLGen.old
{
    public class ParentEntityLoadedEventArgs : ParentChangedEventArgsBase
    {
        public ParentEntityLoadedEventArgs(IEntityCore argRootEntity, IEntityRelation argRootToParentRelation, IList<IEntityFieldCore> argOldForeignKeys, IEntityCore argOldParent, IList<IEntityFieldCore> argNewForeignKeys, IEntityCore argNewParent) : base(argRootEntity, argRootToParentRelation, argOldForeignKeys, argOldParent, argNewForeignKeys, argNewParent) { }
    }
}
