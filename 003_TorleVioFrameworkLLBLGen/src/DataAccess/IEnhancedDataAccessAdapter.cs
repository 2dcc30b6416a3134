/*
 * Extends the data-access adapter in three ways. It adds an insert-into that fills an entity's
 * table from a filtered, sorted, grouped and paged field set in a given field order. It adds a
 * lookup of an entity's table name, and it can build the retrieval query from the same elements
 * without running it.
 */
using System.Collections.Generic;
using SD.LLBLGen.Pro.ORMSupportClasses;


namespace TorleVio.Framework.LLBLGen.DataAccess
{
    public interface IEnhancedDataAccessAdapter : IDataAccessAdapter
    {
        int PerformInsertInto(IEntity2 entityType, IList<int> fieldInsertOrder, IEntityFields2 fields, IRelationPredicateBucket filterBucket, int maxNumberOfItemsToReturn, ISortExpression sortClauses, bool allowDuplicates, IGroupByCollection groupByClause, int pageNumber, int intPageSize);

        string GetTableName(IEntity2 entity);

        IRetrievalQuery CreateQueryFromElementsCore(IEntityFields2 fieldCollectionToFetch, IRelationPredicateBucket filterBucket, int maxNumberOfItemsToReturn, ISortExpression sortClauses, bool allowDuplicates, IGroupByCollection groupByClause, int pageNumber, int pageSize);
    }
}
