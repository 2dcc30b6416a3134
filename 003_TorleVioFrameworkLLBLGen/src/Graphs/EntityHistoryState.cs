/*
 * Holds an entity's field values and its parent entities, each keyed by a string.
 */
using System.Collections.Generic;
using SD.LLBLGen.Pro.ORMSupportClasses;

namespace TorleVio.Framework.LLBLGen.Graphs
{
    public class EntityHistoryState
    {
        public Dictionary<string, object> FieldValues;
        public Dictionary<string, IEntityCore> ParentEntities;
    }
}
