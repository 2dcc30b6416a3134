/*
 * Fetches the foreign-key field values reached through the last relation of a relation bucket. It
 * builds a field list from that relation's foreign-key fields, drops the relation from the bucket,
 * and fetches those fields as a dynamic list into a new DataTable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

using SD.LLBLGen.Pro.ORMSupportClasses;

namespace TorleVio.Framework.LLBLGen.Helpers
{
    public class DynamicListHelper
    {
        public static DataTable GetIDsFromRelatedEntity(IRelationPredicateBucket bucket, IDataAccessAdapter adapter)
        {
            // The bucket must hold at least one relation; with an empty collection the index is
            // -1.
            IEntityRelation lastRelation = (IEntityRelation)bucket.Relations[bucket.Relations.Count - 1];
            List<IEntityFieldCore> entityFields = lastRelation.GetAllFKEntityFieldCoreObjects();
            IEntityFields2 entityFieldsCollection = new EntityFields2(entityFields.Count);
            for (int i = 0; i < entityFields.Count; ++i)
            {
                entityFieldsCollection.DefineField((IEntityField2)entityFields[i], i);
            }

            // This changes the caller's bucket: its last relation is removed for good, so a second
            // call with the same bucket works on the relation before it.
            bucket.Relations.Remove(lastRelation);

            DataTable table = new DataTable();
            adapter.FetchTypedList(entityFieldsCollection, table, bucket, 0, null, true);
            // Zero rows return an empty table and one row returns it as is; two or more throw.
            if (table.Rows.Count > 1)
                throw new Exception("More than one row was returned for this Primary Key!");
            return table;
        }
    }
}
