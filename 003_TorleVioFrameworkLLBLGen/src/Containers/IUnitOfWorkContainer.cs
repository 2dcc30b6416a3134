/*
 * Declares a wrapper around a unit of work. Callers queue entities or collections for save or
 * delete, and delete calls by filter. They then commit the queued work through a data-access
 * adapter or through an existing transaction, and each Commit returns an int. The overloads with
 * autoCommit take an extra commit flag.
 */
using System;
using SD.LLBLGen.Pro.ORMSupportClasses;

namespace TorleVio.Framework.LLBLGen.Containers
{
    public interface IUnitOfWorkContainer
    {
        /// <summary>
        /// Typed as object, so this contract does not fix the concrete unit-of-work type.
        /// </summary>
        Object UnitOfWork { get; }

        void AddForDelete(IEntityCore myEntity);
        void AddCollectionForDelete(IEntityCollectionCore myEntityCollection);
        void AddCollectionForSave(IEntityCollectionCore myEntityCollection);
        void AddDeleteMultiCall(IEntityCollectionCore collection, IPredicate filter);
        void AddDeleteMultiCall(IEntityCollectionCore collection, IPredicate filter, IRelationCollection relations);

        int Commit(IDataAccessAdapter adapterToUse);
        int Commit(IDataAccessAdapter adapterToUse, bool autoCommit);
        int Commit(ITransaction transactionToUse);
        int Commit(ITransaction transactionToUse, bool autoCommit);
        void AddForSave(IEntityCore myEntity);
        void AddForSave(IEntityCore myEntity, bool refetch);
        void AddForSave(IEntityCore myEntity, bool refetch, bool recursive);
    }
}
