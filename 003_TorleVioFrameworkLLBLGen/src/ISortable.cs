/*
 * Lets an object name the entity field that holds its sort order.
 */
using SD.LLBLGen.Pro.ORMSupportClasses;

namespace TorleVio.Framework.LLBLGen
{
    public interface ISortable
    {
        IEntityFieldCore SortOrder { get; }
    }
}
