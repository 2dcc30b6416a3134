// The start: one short example of a caller of the library. OrderDetail entities (001) are saved and
// fetched through AdapterWrapper on the in-memory store, found with a search string, and one entity is
// edited in a child graph session, applied, changed again and rolled back through GraphHistory.
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using SD.LLBLGen.Pro.ORMSupportClasses;
using DynamicDummyObjects.EntityClasses;
using DynamicDummyObjects.HelperClasses;
using TorleVio.Framework.Caching;
using TorleVio.Framework.LLBLGen.DataAccess;
using TorleVio.Framework.LLBLGen.Graph;
using TorleVio.Framework.LLBLGen.Graphs;
using TorleVio.Framework.LLBLGen.Helpers;
using TorleVio.Framework.LLBLGen.Helpers.Predicates;

namespace Example
{
	/// <summary>The caller's adapter: the stand-in's in-memory adapter, with the library's extra members.</summary>
	public class ExampleAdapter : DataAccessAdapterBase, IEnhancedDataAccessAdapter
	{
		/// <summary>
		/// This member and CreateQueryFromElementsCore are not supported here; calling either one
		/// throws.
		/// </summary>
		public int PerformInsertInto(IEntity2 entityType, IList<int> fieldInsertOrder, IEntityFields2 fields, IRelationPredicateBucket filterBucket, int maxNumberOfItemsToReturn, ISortExpression sortClauses, bool allowDuplicates, IGroupByCollection groupByClause, int pageNumber, int intPageSize) { throw new NotSupportedException(); }
		/// <summary>
		/// The table name is taken to be the entity's LLBLGen entity name.
		/// </summary>
		public string GetTableName(IEntity2 entity) { return entity.LLBLGenProEntityName; }
		public IRetrievalQuery CreateQueryFromElementsCore(IEntityFields2 fieldCollectionToFetch, IRelationPredicateBucket filterBucket, int maxNumberOfItemsToReturn, ISortExpression sortClauses, bool allowDuplicates, IGroupByCollection groupByClause, int pageNumber, int pageSize) { throw new NotSupportedException(); }
	}

	/// <summary>The caller's savepoint cache for graphs.</summary>
	public class ExampleCache : CacheAdapterBase
	{
		/// <summary>
		/// The store is static, so every ExampleCache instance in the process shares one store.
		/// ConcurrentDictionary lets calls from several threads work on it together.
		/// </summary>
		static readonly ConcurrentDictionary<string, object> Store = new ConcurrentDictionary<string, object>();
		/// <summary>
		/// A missing key leaves o at null, so a cache miss returns null.
		/// </summary>
		protected override object OnGetCachedObject(string cacheKey) { object o; Store.TryGetValue(cacheKey, out o); return o; }
		protected override void OnCacheObject(string cacheKey, object toCache) { Store[cacheKey] = toCache; }
		/// <summary>
		/// Removing a key that is not present does nothing.
		/// </summary>
		protected override void OnRemoveCachedItem(string cacheKey) { object o; Store.TryRemove(cacheKey, out o); }
		protected override void OnClearCache() { Store.Clear(); }
		protected override bool OnCheckCacheContainsItem(string cacheKey) { return Store.ContainsKey(cacheKey); }
	}

	/// <summary>An OrderDetail that a graph manager can manage.</summary>
	[Serializable]
	public class ManagedOrderDetail : OrderDetailEntity, IGraphManagedEntity
	{
		public ManagedOrderDetail() { }
		/// <summary>
		/// The base type is deserialized through this constructor, so a derived type needs it too.
		/// The binary round trips in CloneEntityGraph and SilentEntityGraph.Clone rebuild
		/// ManagedOrderDetail through it.
		/// </summary>
		protected ManagedOrderDetail(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
		/// <summary>
		/// The SilentEntityGraph constructor sets this to the graph whose root the entity is.
		/// </summary>
		public ISilentEntityGraph EntityGraph { get; set; }
		public void BeginEdit() { }
		public void EndEdit() { }
		public void CancelEdit() { }
	}

	public static class Program
	{
		public static void Main(string[] args)
		{
			AdapterWrapper<ExampleAdapter> wrapper = new AdapterWrapper<ExampleAdapter>();
			// Each row is one order line, given as {quantity, price}: four lines in all.
			int[,] lines = { { 1, 12 }, { 3, 4 }, { 5, 9 }, { 8, 2 } };
			for (int i = 0; i < lines.GetLength(0); i++)
			{
				OrderDetailEntity line = new OrderDetailEntity(Guid.NewGuid());
				line.Quantity = lines[i, 0];
				line.Price = lines[i, 1];
				wrapper.SaveEntity(line, true);
				Console.WriteLine("saved    quantity {0} at price {1}", line.Quantity, line.Price);
			}

			// Each bracketed term is a condition on a short name that the maps tie to a field: qty
			// to Quantity and price to Price. If the two terms are combined with AND, lines (3,4),
			// (5,9) and (8,2) match and (1,12) fails both.
			string search = "[qty>2] [price<10]";
			List<StringParameterMap> maps = new List<StringParameterMap> {
				new StringParameterMap(OrderDetailFields.Quantity, "qty"), new StringParameterMap(OrderDetailFields.Price, "price") };
			RelationPredicateBucket bucket = new RelationPredicateBucket(FullTextPredicateHelper.BuildFullTextPredicate(search, maps, new List<IEntityFieldCore>()));
			EntityCollection<OrderDetailEntity> found = new EntityCollection<OrderDetailEntity>();
			wrapper.fetchEntityCollection(found, bucket, null, null);
			Console.WriteLine("search   \"{0}\" found {1}:", search, found.Count);
			foreach (OrderDetailEntity line in found)
			{
				Console.WriteLine("fetched  quantity {0} at price {1}", line.Quantity, line.Price);
			}

			// This entity is not saved; it exists only in memory as the root of the graph.
			ManagedOrderDetail detail = new ManagedOrderDetail();
			detail.Quantity = 2;
			GraphManager<ExampleCache> manager = new GraphManager<ExampleCache>(detail);
			IEntityGraph child = manager.RootGraph.OpenChildGraph();
			((OrderDetailEntity)child.RootEntity).Quantity = 7;
			// The quantity printed next shows what Apply carried back from the child session to
			// detail.
			child.Close(GraphCloseMethod.Apply);
			Console.WriteLine("graph    child session applied: quantity {0}", detail.Quantity);

			GraphHistory history = new GraphHistory(manager.RootGraph);
			// The restore point is taken while Quantity is 7. The two lines printed after it show
			// the value before and after Rollback.
			history.CreateRestorePoint();
			detail.Quantity = 40;
			Console.WriteLine("graph    changed again: quantity {0}", detail.Quantity);
			history.Rollback();
			Console.WriteLine("graph    rolled back: quantity {0}", detail.Quantity);
		}
	}
}
