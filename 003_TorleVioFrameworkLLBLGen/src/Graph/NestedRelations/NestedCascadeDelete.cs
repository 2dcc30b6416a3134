/*
 * A nested relation entry that carries a FetchBeforeDelete flag, which only this assembly can set,
 * and retypes the base SubPath as NestedCascadeDeletes.
 */
using SD.LLBLGen.Pro.ORMSupportClasses;

namespace TorleVio.Framework.LLBLGen.Graph.NestedRelations
{
    public class NestedCascadeDelete : NestedRelationBase
    {
        private bool myFetchBeforeDelete;

        public bool FetchBeforeDelete
        {
            get { return myFetchBeforeDelete; }
            internal set { myFetchBeforeDelete = value; }
        }

        public new NestedCascadeDeletes SubPath
        {
            get
            {
                return (NestedCascadeDeletes)base.SubPath;
            }
        }


    }
}
