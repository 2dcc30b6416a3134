// The caller's adapter that AdapterWrapper<TAdapter> and the containers ask for: 003's
// IEnhancedDataAccessAdapter over the ORM stand-in's DataAccessAdapterBase (the in-memory store).
using System;
using System.Collections.Generic;
using System.Data;
using SD.LLBLGen.Pro.ORMSupportClasses;
using TorleVio.Framework.LLBLGen.DataAccess;

namespace TorleVio.Tests.Support
{
	public class TestAdapter : DataAccessAdapterBase, IEnhancedDataAccessAdapter
	{
		/// <summary>Fetches the fields as a dynamic list and saves one new entity of entityType's kind per
		/// row: the i-th fetched value goes into the field at fieldInsertOrder[i]. The number inserted.</summary>
		public int PerformInsertInto(IEntity2 entityType, IList<int> fieldInsertOrder, IEntityFields2 fields, IRelationPredicateBucket filterBucket, int maxNumberOfItemsToReturn, ISortExpression sortClauses, bool allowDuplicates, IGroupByCollection groupByClause, int pageNumber, int intPageSize)
		{
			DataTable rows = new DataTable();
			FetchTypedList(fields, rows, filterBucket, maxNumberOfItemsToReturn, sortClauses, allowDuplicates, groupByClause, pageNumber, intPageSize);
			foreach(DataRow row in rows.Rows)
			{
				IEntity2 entity = entityType.GetEntityFactory().Create();
				for(int i = 0; i < fieldInsertOrder.Count; i++)
				{
					entity.SetNewFieldValue(entity.Fields[fieldInsertOrder[i]].Name, row.IsNull(i) ? null : row[i]);
				}
				SaveEntity(entity, false, false);
			}
			return rows.Rows.Count;
		}

		/// <summary>The store keeps its rows under the entity's name.</summary>
		public string GetTableName(IEntity2 entity)
		{
			return entity.LLBLGenProEntityName;
		}

		/// <summary>The in-memory store runs no query text.</summary>
		public IRetrievalQuery CreateQueryFromElementsCore(IEntityFields2 fieldCollectionToFetch, IRelationPredicateBucket filterBucket, int maxNumberOfItemsToReturn, ISortExpression sortClauses, bool allowDuplicates, IGroupByCollection groupByClause, int pageNumber, int pageSize)
		{
			throw new NotSupportedException("The in-memory store builds no retrieval query.");
		}
	}
}
