/*
 * Static helpers that add, remove, find and clear entities in an LLBLGen collection without the
 * caller knowing whether it is a self-servicing or an adapter collection. Each single-entity
 * operation asks LLBLGenCommon.GetEntityClassType for the collection's mode. It then casts the
 * collection to IEntityCollection or IEntityCollection2, and the entity to IEntity or IEntity2, to
 * match; an entity of the other mode fails that cast. The bulk Add and Remove overloads loop and
 * call the single-entity version for each item.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SD.LLBLGen.Pro.ORMSupportClasses;
using TorleVio.Framework.LLBLGen.Containers;

namespace TorleVio.Framework.LLBLGen.Helpers
{
    public class CollectionHelper
    {
        #region Helper functions

        public CollectionHelper()
        {
        }

        /// <summary>
        /// A plain cast: an unexpected collection type throws InvalidCastException rather than
        /// yielding null.
        /// </summary>
        private static IEntityCollection EntityCollection1(IEntityCollectionCore myCollection)
        {
            return (IEntityCollection)myCollection;
        }

        private static IEntityCollection2 EntityCollection2(IEntityCollectionCore myCollection)
        {
            return (IEntityCollection2)myCollection;
        }

        #endregion

        #region methods of IEntityCollectionContainer

        /// <summary>
        /// Removes all entities from the collection, but doesn't track/moves them to the RemovedEntitiesTracker!
        /// </summary>
        public static void Clear(IEntityCollectionCore myCollection)
        {
            if (LLBLGenCommon.GetEntityClassType(myCollection) == LLBLGenCommon.DataAccessType.SelfServicing)
            {
                EntityCollection1(myCollection).Clear();
            }
            else
            {
                EntityCollection2(myCollection).Clear();
            }
        }

        /// <summary>
        /// Entities are added one at a time in enumeration order, and each must belong to the
        /// target collection's mode.
        /// </summary>
        public static void Add(IEntityCollectionCore myCollection, IEntityCollectionCore myEntities)
        {
            foreach (IEntityCore entity in myEntities)
            {
                Add(myCollection, entity);
            }
        }

        /// <summary>
        /// TEntity is unconstrained, so the foreach casts each item to IEntityCore; a list of
        /// non-entities throws InvalidCastException at the first item.
        /// </summary>
        public static void Add<TEntity>(IEntityCollectionCore myCollection, IList<TEntity> myEntities)
        {
            foreach (IEntityCore entity in myEntities)
            {
                Add(myCollection, entity);
            }
        }

        public static void Add(IEntityCollectionCore myCollection, IList<IEntityCore> myEntities)
        {
            foreach (IEntityCore entity in myEntities)
            {
                Add(myCollection, entity);
            }
        }

        /// <summary>
        /// Added a give entity to a collection
        /// </summary>
        /// <param name="myEntity">Object that needs to have a proper LLBLGen DAL type</param>
        public static void Add(IEntityCollectionCore myCollection, IEntityCore myEntity)
        {
            if (LLBLGenCommon.GetEntityClassType(myCollection) == LLBLGenCommon.DataAccessType.SelfServicing)
            {
                EntityCollection1(myCollection).Add((IEntity)myEntity);
            }
            else
            {
                EntityCollection2(myCollection).Add((IEntity2)myEntity);
            }
        }

        /// <summary>
        /// By default the RemovedEntitiesTracker is left untouched.
        /// </summary>
        public static void Remove(IEntityCollectionCore myCollection, IEntityCollectionCore myEntitiesToRemove)
        {
            Remove(myCollection, myEntitiesToRemove, false);
        }

        /// <summary>
        /// Removes items one at a time in the order they are enumerated.
        /// </summary>
        public static void Remove(IEntityCollectionCore myCollection, IEntityCollectionCore myEntitiesToRemove, bool AlsoRemoveFromRemovedEntitesTracker)
        {
            foreach (IEntityCore entity in myEntitiesToRemove)
            {
                Remove(myCollection, entity, AlsoRemoveFromRemovedEntitesTracker);
            }
        }

        /// <summary>
        /// Accepts any non-generic list whose items are entities; a non-entity item fails the
        /// foreach cast.
        /// </summary>
        public static void Remove(IEntityCollectionCore myCollection, IList myEntitiesToRemove)
        {
            Remove(myCollection, myEntitiesToRemove, false);
        }

        public static void Remove(IEntityCollectionCore myCollection, IList myEntitiesToRemove, bool AlsoRemoveFromRemovedEntitesTracker)
        {
            foreach (IEntityCore entity in myEntitiesToRemove)
            {
                Remove(myCollection, entity, AlsoRemoveFromRemovedEntitesTracker);
            }
        }

        public static void Remove(IEntityCollectionCore myCollection, IEntityCore myEntity)
        {
            Remove(myCollection, myEntity, false);
        }

        /// <summary>
        /// Removes a given entity from a collection
        /// </summary>
        /// <param name="myEntity">Object that needs to have a proper LLBLGen DAL type</param>
        public static void Remove(IEntityCollectionCore myCollection, IEntityCore myEntity, bool AlsoRemoveFromRemovedEntitesTracker)
        {
            if (LLBLGenCommon.GetEntityClassType(myCollection) == LLBLGenCommon.DataAccessType.SelfServicing)
            {
                EntityCollection1(myCollection).Remove((IEntity)myEntity);
            }
            else
            {
                EntityCollection2(myCollection).Remove((IEntity2)myEntity);
            }
            // The collection's RemovedEntitiesTracker, when set, is where removed entities are
            // recorded. Passing true takes the entity back out of it so it is not kept there.
            if (AlsoRemoveFromRemovedEntitesTracker)
            {
                var removedEntities = RemovedEntitiesTracker(myCollection);
                // A collection without a tracker gives null and the step is skipped. The nested
                // call passes false, so it goes no deeper.
                if (removedEntities!=null)
                    Remove(removedEntities, myEntity);
            }
        }

        /// <summary>
        /// Returns the Index of the given entity. If the entity is not found -1 (minus one) is returned.
        /// </summary>
        public static int IndexOf(IEntityCollectionCore myCollection, IEntityCore myEntity)
        {
            if (LLBLGenCommon.GetEntityClassType(myCollection) == LLBLGenCommon.DataAccessType.SelfServicing)
            {
                return EntityCollection1(myCollection).IndexOf((IEntity)myEntity);
            }
            else
            {
                return EntityCollection2(myCollection).IndexOf((IEntity2)myEntity);
            }
        }

        /// <summary>
        /// Returns the tracker for whichever mode the collection is in; the result can be null.
        /// </summary>
        public static IEntityCollectionCore RemovedEntitiesTracker(IEntityCollectionCore myCollection)
        {
            if (LLBLGenCommon.GetEntityClassType(myCollection) == LLBLGenCommon.DataAccessType.SelfServicing)
            {
                return EntityCollection1(myCollection).RemovedEntitiesTracker;
            }
            else
            {
                return EntityCollection2(myCollection).RemovedEntitiesTracker;
            }
        }

        /// <summary>
        /// Returns if a entity exists in a certain Collection
        /// </summary>
        /// <param name="myCollection">Collection to search</param>
        /// <param name="myEntity">Entity search for</param>
        /// <returns>true if found</returns>
        public static bool Contains(IEntityCollectionCore myCollection, IEntityCore myEntity)
        {
            if (LLBLGenCommon.GetEntityClassType(myCollection) == LLBLGenCommon.DataAccessType.SelfServicing)
            {
                // Uses the collection's own Contains check; the Guid overload below compares
                // ObjectID instead.
                return EntityCollection1(myCollection).Contains((IEntity)myEntity);
            }
            else
            {
                return EntityCollection2(myCollection).Contains((IEntity2)myEntity);
            }
        }

        /// <summary>
        /// Returns if a entity exists in a certain Collection
        /// </summary>
        /// <param name="myCollection">Collection to search</param>
        /// <param name="myObjectID">Entity's ObjectID to search for</param>
        /// <returns>true if found</returns>
        public static bool Contains(IEntityCollectionCore myCollection, Guid myObjectID)
        {
            // Needs no mode dispatch, since ObjectID is on IEntityCore. This is a linear scan that
            // stops at the first match; an empty collection returns false.
            foreach (IEntityCore entity in myCollection)
            {
                if (entity.ObjectID == myObjectID)
                    return true;
            }
            return false;
        }

        #endregion methods of IEntityCollectionContainer
    }
}
