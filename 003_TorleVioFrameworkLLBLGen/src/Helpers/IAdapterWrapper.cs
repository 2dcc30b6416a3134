using SD.LLBLGen.Pro.ORMSupportClasses;
using System.Data;
namespace TorleVio.Framework.LLBLGen.Helpers
{
    /// <summary>
    /// Interface for the adapter wrapper. Any project which is <b>not</b> using personalized authentication can use the default adater.
    /// Projects which require custom logged on user instances must create an adapter which inherits from this interface.
    /// </summary>
    public interface IAdapterWrapper
    {
        /// <summary>
        /// Saves the entity collection.
        /// </summary>
        /// <param name="entityCollection">The entity collection.</param>
        /// <param name="adapter">The adapter.</param>
        /// <param name="refetch">if set to <c>true</c> [refetch].</param>
        /// <param name="recursive">if set to <c>true</c> [recursive].</param>
        void SaveEntityCollection(IEntityCollection2 entityCollection, IDataAccessAdapter adapter, bool refetch, bool recursive);
        /// <summary>
        /// Commits the UOW.
        /// </summary>
        /// <param name="uow">The uow.</param>
        void CommitUow(UnitOfWork2 uow);
        /// <summary>
        /// Commits the UOW.
        /// </summary>
        /// <param name="adapter">The adapter.</param>
        /// <param name="uow">The uow.</param>
        void CommitUow(IDataAccessAdapter adapter, UnitOfWork2 uow);
        /// <summary>
        /// Saves the entity.
        /// </summary>
        /// <param name="entity">The entity.</param>
        bool SaveEntity(IEntity2 entity);
        /// <summary>
        /// Saves the entity.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <param name="uow">The uow.</param>
        bool SaveEntity(IEntity2 entity, UnitOfWork2 uow);
        /// <summary>
        /// Saves the entity.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <param name="refetchAfterSave">if set to <c>true</c> [refetch after save].</param>
        bool SaveEntity(IEntity2 entity, bool refetchAfterSave);
        /// <summary>
        /// Saves the entity.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <param name="refetchAfterSave">if set to <c>true</c> [refetch after save].</param>
        /// <param name="saveRecursive">if set to <c>true</c> [save recursive].</param>
        /// <param name="uow">The uow.</param>
        bool SaveEntity(IEntity2 entity, bool refetchAfterSave, bool saveRecursive, UnitOfWork2 uow);
        /// <summary>
        /// Saves the entity.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <param name="refetchAfterSave">if set to <c>true</c> [refetch after save].</param>
        /// <param name="adapter">The adapter.</param>
        /// <param name="saveRecursive">if set to <c>true</c> [save recursive].</param>
        bool SaveEntity(IEntity2 entity, bool refetchAfterSave, IDataAccessAdapter adapter, bool saveRecursive);
        /// <summary>
        /// Fetches the entity.
        /// </summary>
        /// <param name="entity">The entity.</param>
        bool FetchEntity(IEntity2 entity);

        /// <summary>
        /// Fetches the entity.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <param name="pp">The pp.</param>
        bool FetchEntity(IEntity2 entity, IPrefetchPath2 pp);
        /// <summary>
        /// Fetches the entity.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <param name="pp">The pp.</param>
        /// <param name="adapter">The adapter.</param>
        bool FetchEntity(IEntity2 entity, IPrefetchPath2 pp, IDataAccessAdapter adapter);

        /// <summary>
        /// Fetches the entity collection.
        /// </summary>
        /// <param name="ec">The ec.</param>
        /// <param name="bucket">The bucket.</param>
        /// <param name="pp">The pp.</param>
        /// <param name="adapter">The adapter.</param>
        void fetchEntityCollection(IEntityCollection2 ec, IRelationPredicateBucket bucket, IPrefetchPath2 pp, IDataAccessAdapter adapter);
        /// <summary>
        /// Fetches the entity collection.
        /// </summary>
        /// <param name="ec">The ec.</param>
        /// <param name="bucket">The bucket.</param>
        /// <param name="pp">The pp.</param>
        /// <param name="sort">The sort.</param>
        /// <param name="adapter">The adapter.</param>
        void fetchEntityCollection(IEntityCollection2 ec, IRelationPredicateBucket bucket, IPrefetchPath2 pp, ISortExpression sort, IDataAccessAdapter adapter);
        /// <summary>
        /// Fetches the entity collection.
        /// </summary>
        /// <param name="ec">The ec.</param>
        /// <param name="bucket">The bucket.</param>
        /// <param name="pp">The pp.</param>
        /// <param name="sort">The sort.</param>
        /// <param name="pageNumber">The page number.</param>
        /// <param name="itemsPerPage">The items per page.</param>
        /// <param name="maxNumberOfItems">The max number of items.</param>
        /// <param name="excludeList">The exclude list.</param>
        /// <param name="adapter">The adapter.</param>
        void fetchEntityCollection(IEntityCollection2 ec, IRelationPredicateBucket bucket, IPrefetchPath2 pp, ISortExpression sort, int pageNumber, int itemsPerPage, int maxNumberOfItems, ExcludeIncludeFieldsList excludeList, IDataAccessAdapter adapter);

        /// <summary>
        /// Fetches the dynamic list.
        /// </summary>
        /// <param name="fieldsCollection">The fields collection.</param>
        /// <param name="DataTableToFill">The data table to fill.</param>
        /// <param name="bucket">The bucket.</param>
        /// <param name="adapter">The adapter.</param>
        void FetchDynamicList(IEntityFields2 fieldsCollection, DataTable DataTableToFill, IRelationPredicateBucket bucket, IDataAccessAdapter adapter);


        /// <summary>
        /// Fetches the dynamic list.
        /// </summary>
        /// <param name="fieldsCollection">The fields collection.</param>
        /// <param name="DataTableToFill">The data table to fill.</param>
        /// <param name="bucket">The bucket.</param>
        /// <param name="sort">The sort.</param>
        /// <param name="maxNumberOfItems">The max number of items.</param>
        /// <param name="allowDuplicates">if set to <c>true</c> [allow duplicates].</param>
        /// <param name="group">The group.</param>
        /// <param name="pageSize">Size of the page.</param>
        /// <param name="pageNumber">The page number.</param>
        /// <param name="adapter">The adapter.</param>
        void FetchDynamicList(IEntityFields2 fieldsCollection, DataTable DataTableToFill, IRelationPredicateBucket bucket, ISortExpression sort, int maxNumberOfItems, bool allowDuplicates, IGroupByCollection group, int pageSize, int pageNumber, IDataAccessAdapter adapter);

        /// <summary>
        /// Fetches the entity collection using full text search.
        /// </summary>
        /// <param name="entityToFetch">The entity to fetch.</param>
        /// <param name="prefetch">The prefetch.</param>
        /// <param name="adapter">The adapter.</param>
        /// <param name="excludefields">The excludefields.</param>
        /// <param name="fieldNameToSortBy">The field name to sort by.</param>
        /// <param name="sortOperator">The sort operator.</param>
        /// <param name="pageNumber">The page number.</param>
        /// <param name="pageSize">Size of the page.</param>
        /// <param name="filterString">The filter string.</param>
        /// <param name="itemCount">The item count.</param>
        IEntityCollection2 FetchEntityCollectionUsingFullText(IFullTextEntity entityToFetch, IPrefetchPath2 prefetch, IDataAccessAdapter adapter, ExcludeIncludeFieldsList excludefields, string fieldNameToSortBy, SortOperator sortOperator, int pageNumber, int pageSize, string filterString, ref int itemCount);

        /// <summary>
        /// Fetches the typed view using full text search.
        /// </summary>
        /// <param name="viewToFetch">The view to fetch.</param>
        /// <param name="adapter">The adapter.</param>
        /// <param name="fieldNameToSortBy">The field name to sort by.</param>
        /// <param name="sortOperator">The sort operator.</param>
        /// <param name="pagenumber">The pagenumber.</param>
        /// <param name="pagesize">The pagesize.</param>
        /// <param name="filterString">The filter string.</param>
        /// <param name="recordCount">The record count.</param>
        void FetchTypedViewUsingFullText(IFullTextTypedView viewToFetch, IDataAccessAdapter adapter, string fieldNameToSortBy, SortOperator sortOperator, int pagenumber, int pagesize, string filterString, ref int recordCount);

        /// <summary>
        /// Fetches the typed view.
        /// </summary>
        /// <param name="adapter">The adapter.</param>
        /// <param name="typedView">The typed view.</param>
        /// <param name="bucket">The bucket.</param>
        /// <param name="sort">The sort.</param>
        /// <param name="recordCount">The record count.</param>
        void FetchTypedView(IDataAccessAdapter adapter, ITypedView2 typedView, IRelationPredicateBucket bucket, ISortExpression sort, ref int recordCount);
        /// <summary>
        /// Fetches the typed view.
        /// </summary>
        /// <param name="adapter">The adapter.</param>
        /// <param name="typedView">The typed view.</param>
        /// <param name="bucket">The bucket.</param>
        /// <param name="sort">The sort.</param>
        /// <param name="pageNumber">The page number.</param>
        /// <param name="pageSize">Size of the page.</param>
        /// <param name="maxNumberOfRecords">The max number of records.</param>
        /// <param name="recordCount">The record count.</param>
        void FetchTypedView(IDataAccessAdapter adapter, ITypedView2 typedView, IRelationPredicateBucket bucket, ISortExpression sort, int pageNumber, int pageSize, int maxNumberOfRecords, ref int recordCount);

        /// <summary>
        /// Fetches the entity collection.
        /// </summary>
        /// <param name="collectionToFill">The collection to fill.</param>
        /// <param name="adapter">The adapter.</param>
        /// <param name="prefetch">The prefetch.</param>
        /// <param name="bucket">The bucket.</param>
        /// <param name="sort">The sort.</param>
        /// <param name="excludeIncludeFields">The exclude include fields.</param>
        /// <param name="pageNumber">The page number.</param>
        /// <param name="pageSize">Size of the page.</param>
        /// <param name="maxNumberOfRecords">The max number of records.</param>
        /// <param name="recordCount">The record count.</param>
        void FetchEntityCollection(IEntityCollection2 collectionToFill, IDataAccessAdapter adapter, IPrefetchPath2 prefetch, IRelationPredicateBucket bucket, ISortExpression sort, ExcludeIncludeFieldsList excludeIncludeFields, int pageNumber, int pageSize, int maxNumberOfRecords, ref int recordCount);

        /// <summary>
        /// Tries to initialize the adapter for usage.
        /// </summary>
        /// <param name="adapter">The adapter.</param>
        bool InitAdapter(ref IDataAccessAdapter adapter);
    }
}
