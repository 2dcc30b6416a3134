// Stand-in for the ORM runtime, written from this code's callers (not the product's source).
// Typed lists and typed views (DataTables that name their fields and, for lists, their relations),
// the field list a fetch may exclude (fetches here always read every field), prefetch
// paths (relations whose related entities a fetch loads into the fetched entities' navigators), and
// the retrieval query type.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace SD.LLBLGen.Pro.ORMSupportClasses
{
	/// <summary>A typed view: a DataTable filled from the fields it names.</summary>
	public partial interface ITypedView2
	{
		IEntityFields2 GetFieldsInfo();
	}

	/// <summary>A typed list: a DataTable filled from the fields and over the relations it names.</summary>
	public partial interface ITypedListLgp2
	{
		IRelationPredicateBucket GetRelationInfo();
		IEntityFields2 GetFieldsInfo();
	}

	/// <summary>Fields to leave out of a fetch; the in-memory fetches read every field.</summary>
	[Serializable]
	public partial class ExcludeIncludeFieldsList
	{
		public ExcludeIncludeFieldsList() { }
	}

	/// <summary>A query ready to run.</summary>
	public partial interface IRetrievalQuery
	{
	}

	public partial interface IPrefetchPathCore
	{
	}

	public partial interface IPrefetchPath2 : IPrefetchPathCore
	{
		int Count { get; }
	}

	/// <summary>Relations, each starting at the fetched entities' type, whose related entities a
	/// fetch loads too.</summary>
	[Serializable]
	public partial class PrefetchPath2 : IPrefetchPath2
	{
		private readonly List<IEntityRelation> _relations = new List<IEntityRelation>();

		public PrefetchPath2() { }

		public int Count { get { return _relations.Count; } }

		/// <summary>Adds a relation; its MappedFieldName names the navigator that receives the
		/// related entities.</summary>
		public void Add(IEntityRelation relationToFetch)
		{
			_relations.Add(relationToFetch);
		}

		/// <summary>Loads, for each relation of the path, copies of the related stored entities into
		/// the navigator of each fetched entity: added to a collection navigator, set on a single one.</summary>
		internal static void Fetch(IPrefetchPath2 path, IList<IEntityCore> fetched)
		{
			PrefetchPath2 prefetchPath = path as PrefetchPath2;
			if(prefetchPath == null)
			{
				return;
			}
			foreach(IEntityRelation relation in prefetchPath._relations)
			{
				FetchRelated(relation, fetched);
			}
		}

		/// <summary>Loads the entities related over the relation, in PersistenceRelations.cs.</summary>
		static partial void FetchRelated(IEntityRelation relation, IList<IEntityCore> fetched);
	}
}
