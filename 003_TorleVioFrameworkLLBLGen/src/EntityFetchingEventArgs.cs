/*
 * Event data for a pending entity fetch. It names the entity, adapter, prefetch path and filter to
 * use, and, as a CancelEventArgs, lets a handler set Cancel to stop the fetch.
 */
using SD.LLBLGen.Pro.ORMSupportClasses;

namespace TorleVio.Framework.LLBLGen
{
    public class EntityFetchingEventArgs : System.ComponentModel.CancelEventArgs, ILLBLGenDataEventArgs
    {
        private IDataAccessAdapter _adapterToUse;
        private IEntityCore _entityToFetch;
        private IPrefetchPathCore _prefetchPath;
        private IRelationPredicateBucket _filter;

        public EntityFetchingEventArgs()
        {
        }

        /// <summary>
        /// Sets only Cancel; the entity, adapter, prefetch path and filter stay null.
        /// </summary>
        public EntityFetchingEventArgs(bool cancel) : base(cancel)
        {
        }

        /// <summary>
        /// No adapter is given, so AdapterToUse is null.
        /// </summary>
        public EntityFetchingEventArgs(IEntityCore entityToFetch, IPrefetchPathCore prefetch, IRelationPredicateBucket bucket)
            : this(null, entityToFetch, prefetch, bucket)
        {
        }

        /// <summary>
        /// AdapterToUse and EntityToFetch can only be set through this constructor; the prefetch
        /// path and filter also have public setters.
        /// </summary>
        public EntityFetchingEventArgs(IDataAccessAdapter adapterToUse,IEntityCore entityToFetch, IPrefetchPathCore prefetch, IRelationPredicateBucket bucket)
        {
            AdapterToUse = adapterToUse;
            EntityToFetch = entityToFetch;
            PrefetchPathToUse = prefetch;
            FilterToUse = bucket;
        }

        /// <summary>
        /// Private setters keep these two values fixed once constructed.
        /// </summary>
        public IDataAccessAdapter AdapterToUse { get { return _adapterToUse; } private set { _adapterToUse = value; } }
        public IEntityCore EntityToFetch { get { return _entityToFetch; } private set { _entityToFetch = value; } }
        public IPrefetchPathCore PrefetchPathToUse
        {
            get { return _prefetchPath; }
            set { _prefetchPath = value; }
        }
        public IRelationPredicateBucket FilterToUse
        {
            get { return _filter; }
            set { _filter = value; }
        }
    }
}
