/*
 * Gathers, inside one non-instantiable holder class, the delegate types the framework passes
 * around. They cover fetching, handing over and reacting to LLBLGen entities, collections, views
 * and units of work.
 */
using System;
using System.Collections.Generic;
using SD.LLBLGen.Pro.ORMSupportClasses;
using TorleVio.Framework.LLBLGen.Containers;
using TorleVio.Framework.LLBLGen.old;

namespace TorleVio.Framework.LLBLGen
{
    public sealed class Delegates
    {
        #region public Contructors

        /// <summary>
        /// The constructor is private, so the class serves only as a home for the nested delegate
        /// types.
        /// </summary>
        private Delegates()
        {
        }

        #endregion
        #region Method Delegates

        public delegate bool GetBooleanMethod();
        public delegate System.Nullable<bool> GetBooleanNullableMethod();
        /// <summary>
        /// For callbacks that decide true or false from the current data connection and default
        /// unit-of-work container; a twin further down returns a nullable bool.
        /// </summary>
        public delegate bool GetBooleanPassDataConnectionWithUnitOfWork(DataConnectionContainer myDataConnection, IUnitOfWorkContainer myDefaultWork);
        public delegate IEntityViewContainer GetEntityViewMethod<TEntity>() where TEntity : IEntityCore;
        public delegate IList<IEntityCore> GetEntitiesMethod();
        public delegate IList<TEntity> GetEntitiesMethod<TEntity>() where TEntity : IEntityCore;
        public delegate CollectionCore<TEntity> GetEntityCollectionMethod<TEntity>() where TEntity : class, IEntityCore;
        public delegate IEntityCore GetEntityMethod();
        public delegate TEntity GetEntityMethod<TEntity>() where TEntity : IEntityCore;
        /// <summary>
        /// Receives an entity and returns one of the same type.
        /// </summary>
        public delegate TEntity GetEntityPassEntityMethod<TEntity>(TEntity myEntity) where TEntity : IEntityCore;
        public delegate System.Nullable<bool> GetNullableBooleanPassDataConnectionWithUnitOfWork(DataConnectionContainer myDataConnection, IUnitOfWorkContainer myDefaultWork);
        public delegate UnitOfWork GetUnitOfWorkMethod();
        public delegate void MethodToCall();
        /// <summary>
        /// ParentChangedDelegate and ParentEntityLoadedMethod are event-style callbacks that
        /// receive their event-args object.
        /// </summary>
        public delegate void ParentChangedDelegate(ParentChangedEventArgs e);
        public delegate void PassEntitiesMethod(IList<IEntityCore> Entities);
        public delegate void PassEntitiesMethod<TEntity>(IList<TEntity> Entities) where TEntity : IEntityCore;
        /// <summary>
        /// TEntity must be both a class and an IEntityCore, the same bounds used for the
        /// collection-returning delegate above.
        /// </summary>
        public delegate void PassEntityCollectionMethod<TEntity>(CollectionCore<TEntity> EntityCollection) where TEntity : class, IEntityCore;
        public delegate void PassEntityListMethod<TEntity>(IList<TEntity> EntityList) where TEntity : IEntityCore;
        public delegate void PassEntityMethod(IEntityCore Entity);
        public delegate void PassEntityMethod<TEntity>(TEntity Entity) where TEntity : IEntityCore;
        /// <summary>
        /// View delegates come in two forms: EntityView2 over adapter entities (EntityBase2) and
        /// EntityView over self-servicing entities (EntityBase).
        /// </summary>
        public delegate void PassEntityViewMethod2<TEntity>(EntityView2<TEntity> myEntityView) where TEntity : EntityBase2;
        public delegate void ParentEntityLoadedMethod(ParentEntityLoadedEventArgs e);
        public delegate void PassEntityViewMethod<TEntity>(EntityView<TEntity> myEntityView) where TEntity : EntityBase;

        #endregion
    }
}
