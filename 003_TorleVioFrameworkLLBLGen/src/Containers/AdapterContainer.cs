/*
 * Wraps one unit of database work so callers can open, fetch through and close it the same way in
 * either LLBLGen mode. In adapter mode it drives a supplied data access adapter and keeps its
 * connection open. In self-servicing mode it starts a read-committed transaction for the given
 * entity type instead. Call OpenConnection before doing work and CloseConnection to commit or
 * close. Dispose rolls back any transaction still held and releases it, or closes and disposes the
 * adapter.
 */
using System;
using SD.LLBLGen.Pro.ORMSupportClasses;
using System.Data;

namespace TorleVio.Framework.LLBLGen.Containers
{
    public class AdapterContainer : IDisposable
    {
        /// <summary>
        /// Guards OpenConnection and CloseConnection so repeated calls do nothing; it is set to
        /// true after opening and to false after closing, in either mode.
        /// </summary>
        private bool IsConnectionOpen;
        private IDataAccessAdapter _adapter;
        private LLBLGenCommon.DataAccessType _mode;
        private Type _selfServicingEntityType;
        private ITransaction _transaction;
        private string _transactionName;

        public AdapterContainer(IDataAccessAdapter existingAdapter)
        {
            // The container takes ownership of this adapter: Dispose closes and disposes it.
            _adapter = existingAdapter;
            _mode = LLBLGenCommon.DataAccessType.Adapter;
        }

        public AdapterContainer(Type selfServicingEntityType, string transactionName)
        {
            _selfServicingEntityType = selfServicingEntityType;
            _transactionName = transactionName;
            _mode = LLBLGenCommon.DataAccessType.SelfServicing;
        }

        public void CloseConnection()
        {
            if (IsConnectionOpen)
            {
                if (_mode == LLBLGenCommon.DataAccessType.SelfServicing)
                {
                    // In self-servicing mode, closing commits the transaction that OpenConnection
                    // started.
                    LLBLGenCommon.CommitTransaction(_transaction);
                }
                else
                {
                    _adapter.CloseConnection();
                }
            }
            IsConnectionOpen = false;
        }

        /// <summary>
        /// Opens the connection first; in self-servicing mode the entity refetches itself.
        /// </summary>
        public void FetchEntity(IEntityCore entity, IPrefetchPathCore prefetch)
        {
            OpenConnection();

            if (_mode == LLBLGenCommon.DataAccessType.SelfServicing)
            {
                // The self-servicing refetch does not use the prefetch path.
                LLBLGenCommon.RefetchEntity((IEntity)entity);
            }
            else
            {
                _adapter.FetchEntity((IEntity2)entity, (IPrefetchPath2)prefetch);
            }
        }

        public void OpenConnection()
        {
            if (!IsConnectionOpen)
            {
                if (_mode == LLBLGenCommon.DataAccessType.SelfServicing)
                {
                    _transaction = LLBLGenCommon.CreateTransaction(_selfServicingEntityType,
                        IsolationLevel.ReadCommitted, _transactionName);
                }
                else
                {
                    // Keeps the connection across the following fetches until CloseConnection is
                    // called.
                    _adapter.KeepConnectionOpen = true;
                    _adapter.OpenConnection();
                }
            }
            IsConnectionOpen = true;
        }


        #region IDisposable Members

        public void Dispose()
        {
            if (_mode == LLBLGenCommon.DataAccessType.SelfServicing)
            {
                if (_transaction != null)
                {
                    // Rolls back whatever the transaction still holds uncommitted, then releases
                    // it. Only OpenConnection creates the transaction, so it is null if
                    // OpenConnection never ran.
                    _transaction.Rollback();
                    _transaction.Dispose();
                }
            }
            else
            {
                if (_adapter != null)
                {
                    _adapter.CloseConnection();
                    _adapter.Dispose();
                }
            }
        }

        #endregion
    }
}
