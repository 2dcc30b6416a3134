/*
 * Wraps LLBLGen adapter operations (saves, units of work, entity, typed-list, dynamic-list and
 * typed-view fetches, full-text fetches and insert-into) so that each one accepts an optional
 * adapter. A null adapter is replaced through InitAdapter by a new TAdapter whose
 * KeepConnectionOpen is false. Short overloads fill in defaults and chain down to a single core
 * method per operation, which alone talks to the adapter. The fetch-with-count methods keep one
 * connection open across the fetch and the count, and they close it only when the wrapper created
 * the adapter.
 */
using System;
using System.Collections.Generic;
using System.Data;

using SD.LLBLGen.Pro.ORMSupportClasses;
using TorleVio.Framework.LLBLGen.DataAccess;

using TorleVio.Framework.LLBLGen.Helpers.Predicates;

namespace TorleVio.Framework.LLBLGen.Helpers
{
    public class AdapterWrapper<TAdapter> : IAdapterWrapper
        where TAdapter : IEnhancedDataAccessAdapter

    {
        #region save entity collection

        /// <summary>
        /// Builds a fresh unit of work holding only this collection, passes refetch and recursive
        /// through unchanged, and commits it on the given adapter, or on a new one when adapter is
        /// null.
        /// </summary>
        public void SaveEntityCollection(IEntityCollection2 entityCollection, IDataAccessAdapter adapter, bool refetch, bool recursive)
        {
            UnitOfWork2 uow = new UnitOfWork2();
            uow.AddCollectionForSave(entityCollection, refetch, recursive);

            this.CommitUow(adapter, uow);
        }
        #endregion

        #region commit uow

        /// <summary>
        /// Commits on an adapter that InitAdapter creates, because null is passed.
        /// </summary>
        public void CommitUow(UnitOfWork2 uow)
        {
            this.CommitUow(null, uow);
        }

        public void CommitUow(IDataAccessAdapter adapter, UnitOfWork2 uow)
        {
            InitAdapter(ref adapter); 
            // The true argument makes the unit of work commit its own transaction on this adapter
            // instead of leaving that to the caller.
            uow.Commit(adapter, true);
        }
        #endregion

        #region save Entity

        /// <summary>
        /// Defaults to refetching after the save, and through the chained overload also to a
        /// recursive save on a new adapter.
        /// </summary>
        public bool SaveEntity(IEntity2 entity)
        {
            bool refetchAfterSave = true;
            return this.SaveEntity(entity, refetchAfterSave);
        }

        /// <summary>
        /// Queues the entity in the given unit of work with refetch and recursive both true;
        /// nothing reaches the database until that unit of work is committed.
        /// </summary>
        public bool SaveEntity(IEntity2 entity, UnitOfWork2 uow)
        {
            bool refetchAfterSave = true;
            bool saveRecursive = true;
            return this.SaveEntity(entity, refetchAfterSave, saveRecursive, uow);
        }

        public bool SaveEntity(IEntity2 entity, bool refetchAfterSave)
        {
            return this.SaveEntity(entity, refetchAfterSave, true, null);
        }

        /// <summary>
        /// With a null uow the entity is saved at once on a new adapter and the adapter's result is
        /// returned; otherwise it is only queued, and the result is true whatever the later commit
        /// does.
        /// </summary>
        public bool SaveEntity(IEntity2 entity, bool refetchAfterSave, bool saveRecursive, UnitOfWork2 uow)
        {
            bool result;
            if (uow == null)
            {
                result = this.SaveEntity(entity, refetchAfterSave, null, saveRecursive);
            }
            else
            {
                uow.AddForSave(entity, null, refetchAfterSave, saveRecursive);
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Core save: a null adapter is replaced by a new TAdapter, and the adapter's own success
        /// flag is returned.
        /// </summary>
        public bool SaveEntity(IEntity2 entity, bool refetchAfterSave, IDataAccessAdapter adapter, bool saveRecursive)
        {
            InitAdapter(ref adapter);
            return adapter.SaveEntity(entity, refetchAfterSave, saveRecursive);
        }

        #endregion

        #region fetch entity

        /// <summary>
        /// Fetches with no prefetch path, on a new adapter, returning the adapter's bool result.
        /// </summary>
        public bool FetchEntity(IEntity2 entity)
        {
            return this.FetchEntity(entity, null);
        }

        public bool FetchEntity(IEntity2 entity, IPrefetchPath2 pp)
        {
            return this.FetchEntity(entity, pp, null);
        }

        public bool FetchEntity(IEntity2 entity, IPrefetchPath2 pp, IDataAccessAdapter adapter)
        {
            InitAdapter(ref adapter);
            return adapter.FetchEntity(entity, pp);
        }

        #endregion

        #region fetch entity collection

        /// <summary>
        /// Adds a null sort and chains on; the adapter argument is passed through, so null again
        /// means a new adapter.
        /// </summary>
        public void fetchEntityCollection(IEntityCollection2 ec, IRelationPredicateBucket bucket, IPrefetchPath2 pp, IDataAccessAdapter adapter)
        {
            ISortExpression sort = null;
            fetchEntityCollection(ec, bucket, pp, sort, adapter);
        }

        public void fetchEntityCollection(IEntityCollection2 ec, IRelationPredicateBucket bucket, IPrefetchPath2 pp
            , ISortExpression sort, IDataAccessAdapter adapter)
        {
            // Zero for page number, page size and item limit is passed on, which LLBLGen takes as
            // fetching all rows without paging.
            int pageNumber = 0;
            int itemsPerPage = 0;
            int maxNumberOfItems = 0;
            ExcludeIncludeFieldsList excludeList = null;
            fetchEntityCollection(ec, bucket, pp, sort, pageNumber, itemsPerPage, maxNumberOfItems, excludeList, adapter);
        }

        /// <summary>
        /// Core collection fetch; note that the adapter call takes the limit before the sort and
        /// the page number before the page size, unlike this signature.
        /// </summary>
        public void fetchEntityCollection(IEntityCollection2 ec, IRelationPredicateBucket bucket, IPrefetchPath2 pp
            , ISortExpression sort, int pageNumber, int itemsPerPage, int maxNumberOfItems, ExcludeIncludeFieldsList excludeList, IDataAccessAdapter adapter)
        {
            InitAdapter(ref adapter);
            adapter.FetchEntityCollection(ec, bucket, maxNumberOfItems, sort, pp, excludeList, pageNumber, itemsPerPage);
        }


        #endregion

        #region fetch TypedLists

        /// <summary>
        /// Internal typed-list overloads fill in defaults and end in the dynamic-list fetch through
        /// FetchTypedList's full overload.
        /// </summary>
        internal void FetchTypedList(ITypedListLgp2 typedList, IPredicateExpression additionalFilter, IDataAccessAdapter adapter)
        {
            this.FetchTypedList(typedList, additionalFilter, null, adapter);
        }

        internal void FetchTypedList(ITypedListLgp2 typedList, IPredicateExpression additionalFilter, ISortExpression sortExpression, IDataAccessAdapter adapter)
        {
            int maxNumberOfMatches = 0;
            int pageSize = 0;
            int pageNumber = 0;
            bool allowDuplicates = false;
            IGroupByCollection groupCollection = null;

            this.FetchTypedList(typedList, additionalFilter, maxNumberOfMatches, pageSize, pageNumber, sortExpression, allowDuplicates, groupCollection, adapter);
        }

        internal void FetchTypedList(ITypedListLgp2 typedList, IPredicateExpression additionalFilter, int maxNumberOfMatches, int pageSize, int pageNumber, ISortExpression sortExpression, bool allowDuplicates, IGroupByCollection groupCollection, IDataAccessAdapter adapter)
        {
            // The typed list supplies its own relations and predicate, and any additional filter
            // is ANDed into that predicate rather than replacing it.
            IRelationPredicateBucket filterBucket = typedList.GetRelationInfo();
            if (additionalFilter != null)
            {
                filterBucket.PredicateExpression.AddWithAnd(additionalFilter);
            }

            // The typed list itself is cast to DataTable and is the table that gets filled;
            // pageSize and pageNumber arrive in the order FetchDynamicList declares them.
            this.FetchDynamicList(typedList.GetFieldsInfo(), (DataTable)typedList, filterBucket, sortExpression, maxNumberOfMatches, allowDuplicates, groupCollection, pageSize, pageNumber, adapter);
        }
        #endregion

        #region fetch DynamicList

        /// <summary>
        /// Fetches every matching row into the given table: no sort, no limit, duplicates not
        /// allowed, no grouping and no paging.
        /// </summary>
        public void FetchDynamicList(IEntityFields2 fieldsCollection, DataTable DataTableToFill, IRelationPredicateBucket bucket, IDataAccessAdapter adapter)
        {
            ISortExpression sortClauses;
            int maxNumberOfItemsToReturn;
            bool allowDuplicates;
            IGroupByCollection groupByClause;
            int pageNumber;
            int intPageSize;

            sortClauses = null;
            maxNumberOfItemsToReturn = 0;
            allowDuplicates = false;
            groupByClause = null;
            pageNumber = 0;
            intPageSize = 0;

            FetchDynamicList(fieldsCollection, DataTableToFill, bucket, sortClauses, maxNumberOfItemsToReturn, allowDuplicates, groupByClause, intPageSize, pageNumber, adapter);
        }

        /// <summary>
        /// Core dynamic-list fetch; the adapter call takes pageNumber before pageSize, the reverse
        /// of this signature.
        /// </summary>
        public void FetchDynamicList(IEntityFields2 fieldsCollection, DataTable DataTableToFill, IRelationPredicateBucket bucket, ISortExpression sort, int maxNumberOfItems, bool allowDuplicates, IGroupByCollection group, int pageSize, int pageNumber, IDataAccessAdapter adapter)
        {
            InitAdapter(ref adapter);
            adapter.FetchTypedList(fieldsCollection, DataTableToFill, bucket, maxNumberOfItems, sort, allowDuplicates, group, pageNumber, pageSize);
        }
        #endregion

        #region FullText

        /// <summary>
        /// Builds the sort from a field name and the filter from filterString through the helper
        /// classes, creates an empty collection from the entity's own factory, and fills it with no
        /// record limit. itemCount receives the total row count unless it is passed in as -1.
        /// </summary>
        public IEntityCollection2 FetchEntityCollectionUsingFullText(IFullTextEntity entityToFetch, IPrefetchPath2 prefetch, IDataAccessAdapter adapter, ExcludeIncludeFieldsList excludefields, string fieldNameToSortBy, SortOperator sortOperator, int pageNumber, int pageSize
          , string filterString, ref int itemCount)
        {
            SortExpression sort = SortHelper.CalculateSort(fieldNameToSortBy, entityToFetch, sortOperator);
            RelationPredicateBucket filterBucket = new RelationPredicateBucket(FullTextPredicateHelper.BuildFullTextPredicate(filterString, entityToFetch));
            IEntityCollection2 results = entityToFetch.GetEntityFactory().CreateEntityCollection();
            this.FetchEntityCollection(results, adapter, prefetch, filterBucket, sort, excludefields, pageNumber, pageSize, 0, ref itemCount);
            return results;
        }


        /// <summary>
        /// Typed-view counterpart of the full-text entity fetch: the view is filled in place, and
        /// recordCount follows the same -1 rule.
        /// </summary>
        public void FetchTypedViewUsingFullText(IFullTextTypedView viewToFetch, IDataAccessAdapter adapter, string fieldNameToSortBy, SortOperator sortOperator, int pagenumber, int pagesize, string filterString, ref int recordCount)
        {
            SortExpression sort = SortHelper.CalculateSort(viewToFetch, fieldNameToSortBy, sortOperator);
            RelationPredicateBucket filterBucket = new RelationPredicateBucket(FullTextPredicateHelper.BuildFullTextPredicate(filterString, viewToFetch));
            this.FetchTypedView(adapter, viewToFetch, filterBucket, sort, pagenumber, pagesize, 0, ref recordCount);
        }

        /// <summary>
        /// Fills the whole view without paging or limit; recordCount is treated as in the full
        /// overload.
        /// </summary>
        public void FetchTypedView(IDataAccessAdapter adapter, ITypedView2 typedView, IRelationPredicateBucket bucket, ISortExpression sort, ref int recordCount)
        {
            int pageNumber = 0;
            int pageSize = 0;
            int maxNumberOfRecords = 0;
            FetchTypedView(adapter, typedView, bucket, sort, pageNumber, pageSize, maxNumberOfRecords, ref recordCount);

        }

        /// <summary>
        /// recordCount receives the total row count from GetDbCount; pass -1 to skip that query.
        /// </summary>
        public void FetchTypedView(IDataAccessAdapter adapter, ITypedView2 typedView, IRelationPredicateBucket bucket, ISortExpression sort, int pageNumber, int pageSize, int maxNumberOfRecords, ref int recordCount)
        {
            // Must be read before InitAdapter, which replaces a null adapter, so that the finally
            // block knows whether this call owns the adapter.
            bool createdAdapter = (adapter == null);
            InitAdapter(ref adapter);
            // Keeps the connection open so that the fetch and the following count query run on the
            // same connection.
            adapter.KeepConnectionOpen = true;
            try
            {
                // Passes false and null for duplicates and grouping, so a view fetch never allows
                // duplicate rows and never groups.
                adapter.FetchTypedView(typedView.GetFieldsInfo(), (DataTable)typedView, bucket, maxNumberOfRecords, sort, false, null, pageNumber, pageSize);
                // Example: recordCount = 0 is overwritten with the database count, while
                // recordCount = -1 stays -1 and no count query runs.
                if (recordCount != -1)
                {
                    recordCount = adapter.GetDbCount(typedView.GetFieldsInfo(), bucket);
                }
            }
            finally
            {
                // Only an adapter created here is closed, also when a query throws; a caller's
                // adapter is left with KeepConnectionOpen set to true.
                if (createdAdapter)
                {
                    adapter.CloseConnection();
                    adapter.KeepConnectionOpen = false; 
                }
            }
        }

        #endregion

        /// <summary>
        /// Entity-collection counterpart of the paged FetchTypedView: the collection is filled,
        /// then the count is taken against the same bucket unless recordCount is -1, and an adapter
        /// created here is closed in the finally block.
        /// </summary>
        public void FetchEntityCollection(IEntityCollection2 collectionToFill, IDataAccessAdapter adapter, IPrefetchPath2 prefetch, IRelationPredicateBucket bucket, ISortExpression sort, ExcludeIncludeFieldsList excludeIncludeFields, int pageNumber, int pageSize, int maxNumberOfRecords, ref int recordCount)
        {
            bool madeAdapter = (null == adapter);
            InitAdapter(ref adapter);
            adapter.KeepConnectionOpen = true;
            try
            {
                adapter.FetchEntityCollection(collectionToFill, bucket, maxNumberOfRecords, sort, prefetch, excludeIncludeFields, pageNumber, pageSize);
                if (recordCount != -1)
                {
                    recordCount = adapter.GetDbCount(collectionToFill, bucket);
                }
            }
            finally
            {
                if (madeAdapter)
                {
                    adapter.CloseConnection();
                    adapter.KeepConnectionOpen = false; 
                }
            }
        }

        public void PerformInsertInto(IEntity2 entityType, IList<int> fieldInsertOrder, IEntityFields2 fields, IRelationPredicateBucket filterBucket, int maxNumberOfItemsToReturn, ISortExpression sortClauses, bool allowDuplicates, IGroupByCollection groupByClause, int pageNumber, int intPageSize, IDataAccessAdapter adapter)
        {
            // The return value of InitAdapter records whether this call created the adapter, and
            // so whether it closes the connection afterwards.
            bool createdAdapter = InitAdapter(ref adapter);

            (adapter as IEnhancedDataAccessAdapter).PerformInsertInto(entityType, fieldInsertOrder, fields, filterBucket, maxNumberOfItemsToReturn, sortClauses, allowDuplicates, groupByClause, pageNumber, intPageSize);
            // A caller's adapter is left open for the caller to manage.
            if (createdAdapter) adapter.CloseConnection();
        }

        #region private
        /// <summary>
        /// returns value indicating whether adapter was created or not
        /// </summary>
        public bool InitAdapter(ref IDataAccessAdapter adapter)
        {
            // The ref argument is replaced only when it is null; a caller's adapter is returned
            // untouched with false.
            bool createdAdapter = false;
            if (adapter == null)
            {
                adapter = this.getAdapter(false);
                createdAdapter = true;
            }
            return createdAdapter;
        }
        #endregion

        private IDataAccessAdapter getAdapter(bool keepConnectionOpen)
        {
            // Activator.CreateInstance requires TAdapter to have a public parameterless
            // constructor, so every adapter created on the fly is built that way, without
            // arguments.
            IDataAccessAdapter adapter = Activator.CreateInstance<TAdapter>();
            adapter.KeepConnectionOpen = keepConnectionOpen;

            return adapter;
        }
    }
}
