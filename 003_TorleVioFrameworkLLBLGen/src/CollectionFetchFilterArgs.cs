/*
 * Carries collection fetch arguments: a predicate bucket created at construction, with its
 * relations and predicate exposed directly, plus paging and result-limit values.
 */
using SD.LLBLGen.Pro.ORMSupportClasses;

namespace TorleVio.Framework.LLBLGen
{
    public class CollectionFetchFilterArgs : ViewFilterArgs
    {
        private RelationPredicateBucket _bucket;
		public CollectionFetchFilterArgs() {
			// Created here so Relations and PredicateExpression never read a null bucket; the
			// private setter keeps it fixed afterward.
			Bucket = new RelationPredicateBucket();
		}
		public RelationPredicateBucket Bucket
		{
			get { return _bucket; }
			private set { _bucket = value; }
		}
		public IRelationCollection Relations
		{
			get { return Bucket.Relations; }
		}

		/// <summary>
		/// Returns the bucket's own predicate, so conditions added here go into the bucket.
		/// </summary>
		public override IPredicateExpression PredicateExpression {
			get { return Bucket.PredicateExpression; }
		}

		private int _pageNumber;

		public int PageNumber
		{
			get { return _pageNumber; }
			set { _pageNumber = value; }
		}
		private int _pageSize;

		public int PageSize
		{
			get { return _pageSize; }
			set { _pageSize = value; }
		}

        private int _maxItemsToReturn;
        public int MaxItemsToReturn
        {
            get { return _maxItemsToReturn; }
            set { _maxItemsToReturn = value; }
        }
    }
}
