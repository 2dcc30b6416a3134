// Stand-in for the ORM runtime's LINQ support, written from this code's callers (not the
// product's source). DataSource2<TEntity> is a queryable over the entities of TEntity that the
// adapter holds; queries on it run as LINQ to objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using SD.LLBLGen.Pro.ORMSupportClasses;

namespace SD.LLBLGen.Pro.LinqSupportClasses
{
	/// <summary>A queryable source of entities.</summary>
	public partial interface IDataSource : IQueryable
	{
	}

	public partial interface ILinqMetaData
	{
	}

	public partial class DataSource2<TEntity> : IDataSource, IOrderedQueryable<TEntity>
		where TEntity : class, IEntity2
	{
		private readonly IDataAccessAdapter _adapter;
		private readonly IElementCreator2 _elementCreator;
		private readonly FunctionMappingStore _customFunctionMappings;
		private readonly Context _contextToUse;
		private readonly IQueryable<TEntity> _query;

		public DataSource2(IDataAccessAdapter adapter, IElementCreator2 elementCreator, FunctionMappingStore customFunctionMappings, Context contextToUse)
		{
			_adapter = adapter;
			_elementCreator = elementCreator;
			_customFunctionMappings = customFunctionMappings;
			_contextToUse = contextToUse;
			_query = ReadEntities().AsQueryable();
		}


		/// <summary>Seam for the adapter's entity store: LinqAdapter.cs implements this partial method
		/// to hand over copies of the stored entities of TEntity.</summary>
		partial void GetEntitiesFromAdapter(ref IEnumerable<TEntity> entities);

		// Read anew on each enumeration, so a query sees the store as it is when it runs.
		private IEnumerable<TEntity> ReadEntities()
		{
			IEnumerable<TEntity> entities = Enumerable.Empty<TEntity>();
			GetEntitiesFromAdapter(ref entities);
			foreach(TEntity entity in entities)
			{
				yield return entity;
			}
		}

		public Type ElementType { get { return typeof(TEntity); } }
		public Expression Expression { get { return _query.Expression; } }
		public IQueryProvider Provider { get { return _query.Provider; } }

		public IEnumerator<TEntity> GetEnumerator()
		{
			return _query.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
