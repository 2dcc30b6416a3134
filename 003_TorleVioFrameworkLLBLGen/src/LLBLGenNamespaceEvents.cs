/*
 * Declares delegate types shared across the framework. One handles changed error information. The
 * others are fetch callbacks that take an adapter and return an entity, an entity collection, or a
 * paged result typed as object.
 */
using System;
using SD.LLBLGen.Pro.ORMSupportClasses;

namespace TorleVio.Framework.LLBLGen
{
    public delegate void DataErrorInfoChangedEventHandler(Object sender, DataErrorInfoChangedEventArgs e);

    /// <summary>
    /// Handles the event raised after an entity is fetched.
    /// </summary>
    public delegate void EntityFetchedEventHandler(object sender, FetchedEntityEventArgs e);

    public delegate IEntityCollection2 FetchEntitiesDelegate(IDataAccessAdapter adapter, IEntityCollection2 collectionToFetch, IPrefetchPath2 prefetch, ISortExpression sort);
    public delegate IEntity2 FetchEntityDelegate(IDataAccessAdapter adapter, IEntity2 entityToFetch, IPrefetchPath2 prefetch);

    /// <summary>
    /// itemCount is passed by ref so the callback can write a count back alongside the object it
    /// returns.
    /// </summary>
    public delegate object FetchObjectDelegate(IDataAccessAdapter adapter, IRelationPredicateBucket bucket, SortExpression sort, int pageNumber, int pageSize, ref int itemCount);
    /// <summary>
    /// The full-text variant sorts by a field named as a string and filters by a text string
    /// instead of a predicate bucket.
    /// </summary>
    public delegate object FetchObjectFullTextDelegate (IDataAccessAdapter adapter, string fieldNameToSortBy, SortOperator sortOperator, int pagenumber, int pagesize, string filterString, ref int itemCount);
}
