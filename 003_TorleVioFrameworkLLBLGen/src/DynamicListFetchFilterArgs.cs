/*
 * Adds a group-by collection to the collection fetch filter arguments. The collection is created
 * in the constructor, so Grouping starts out non-null.
 */
using SD.LLBLGen.Pro.ORMSupportClasses;

namespace TorleVio.Framework.LLBLGen
{
    public class DynamicListFetchFilterArgs : CollectionFetchFilterArgs
    {
        public DynamicListFetchFilterArgs()
        {
            Grouping = new GroupByCollection();
        }

        public IGroupByCollection Grouping { get; private set; }
    }
}
