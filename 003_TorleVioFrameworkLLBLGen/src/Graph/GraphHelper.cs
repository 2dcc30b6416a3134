/*
 * Forwards an entity to LLBLGenCommon.CascadeDeleteInMemory; the class keeps no state and adds no
 * checks.
 */
using System.Collections.Concurrent;
using SD.LLBLGen.Pro.ORMSupportClasses;
using TorleVio.Framework.LLBLGen;
using TorleVio.Framework.LLBLGen.Graph.NestedRelations;

namespace TorleVio.Framework.LLBLGen.Graph
{
    internal class GraphHelper
    {
        public static void DeleteEntityFromGraph(IEntityCore entity)
        {
            LLBLGenCommon.CascadeDeleteInMemory(entity);
        }
   }

}
