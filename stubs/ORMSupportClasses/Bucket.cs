// Stand-in for the ORM runtime, written from this code's callers (not the product's source).
// The filter of a fetch: the relations to join and the predicate expression rows must pass.
using System;

namespace SD.LLBLGen.Pro.ORMSupportClasses
{
	public partial interface IRelationPredicateBucket
	{
		IRelationCollection Relations { get; }
		/// <summary>Never null; an empty expression passes every row.</summary>
		IPredicateExpression PredicateExpression { get; }
	}

	public partial class RelationPredicateBucket : IRelationPredicateBucket
	{
		private readonly IRelationCollection _relations = new RelationCollection();
		private readonly IPredicateExpression _predicateExpression = new PredicateExpression();

		public RelationPredicateBucket()
		{
		}

		/// <summary>A bucket filtering on the predicate; a null predicate filters nothing.</summary>
		public RelationPredicateBucket(IPredicate filter)
		{
			if(filter != null)
			{
				_predicateExpression.Add(filter);
			}
		}

		public IRelationCollection Relations { get { return _relations; } }
		public IPredicateExpression PredicateExpression { get { return _predicateExpression; } }
	}
}
