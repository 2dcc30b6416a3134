/*
 * Deep-copies LLBLGen entities as new entities by walking the graph recursively. It remembers each
 * original-to-clone pair, so an entity is copied only once per CloneManager instance. Both public
 * overloads cast the result of one recursive worker. The worker clones the entity and points the
 * clone at its parents. Unless only a single entity is requested, it then clones the children of
 * each allowed child relation. Because the cache belongs to the instance, later calls on the same
 * instance get back the clones made earlier.
 */
using System;
using System.Collections.Generic;
using TorleVio.Framework.Support;
using TorleVio.Framework.Support.Sync;

using SD.LLBLGen.Pro.ORMSupportClasses;

namespace TorleVio.Framework.LLBLGen
{
    internal class CloneManager
    {


        #region  new methods

        /// <summary>
        /// Keys are original entities and values are their clones. The pair is stored before any
        /// relation is walked, so a cycle that leads back to an entity stops at its clone.
        /// </summary>
        private Dictionary<IEntityCore, IEntityCore> myClonedEntities =
            new Dictionary<IEntityCore, IEntityCore>();

        public TEntity CloneEntityAsNew<TEntity>(TEntity myEntity, CloneHelper.CloneNewEntityLevel myCloneLevel, bool RequirePrefetch) where TEntity : IEntityCore
        {
            return CloneEntityAsNew<TEntity>(myEntity, myCloneLevel, RequirePrefetch, null);
        }

        public TEntity CloneEntityAsNew<TEntity>(TEntity myEntity, CloneHelper.CloneNewEntityLevel myCloneLevel, bool RequirePrefetch, RelationFilter myRelationFilter) where TEntity : IEntityCore
        {
            return (TEntity)CloneEntityAsNewCommon(myEntity, myCloneLevel, RequirePrefetch, myRelationFilter);
        }

        private IEntityCore CloneEntityAsNewCommon(IEntityCore myEntity, CloneHelper.CloneNewEntityLevel myCloneLevel, bool RequirePrefetch, RelationFilter myRelationFilter)
        {
            // A repeat visit returns the existing clone and skips all relation work.
            if (myClonedEntities.ContainsKey(myEntity))
            {
                return myClonedEntities[myEntity];
            }
            IEntityCore returnEntity = CloneHelper.CloneSingleEntityAsNew<IEntityCore>(myEntity);
            myClonedEntities.Add(myEntity, returnEntity);

            Dictionary<IEntityRelation, IEntityCore> parentEntities = LLBLGenCommon.GetParentEntities(myEntity, RequirePrefetch);

            foreach (IEntityRelation myParentRelation in parentEntities.Keys)
            {


                IEntityCore parentEntity = parentEntities[myParentRelation];
                if (parentEntity != null)
                {
                    IEntityCore parentToSet = null;
                    // If the parent has already been cloned in this walk, the clone's relation
                    // points at that clone. Otherwise it keeps a reference to the original parent.
                    if (myClonedEntities.ContainsKey(parentEntity))
                    {
                        parentToSet = myClonedEntities[parentEntity];
                    }
                    else
                    {
                        parentToSet = parentEntity;
                    }
                    if (parentToSet == null)
                        throw new Exception("Parent to Set should never be Null!");

                    LLBLGenCommon.SetRelatedEntity(returnEntity, parentToSet, myParentRelation);
                }
            }
            if (myCloneLevel == CloneHelper.CloneNewEntityLevel.SingleEntityOnly)
                return returnEntity;

            Dictionary<IEntityRelation, IEntityCollectionCore> childEntities = LLBLGenCommon.GetChildEntities(myEntity, RequirePrefetch, true);

            foreach (IEntityRelation myChildRelation in childEntities.Keys)
            {
                IEntityCollectionCore childEntityCollection = childEntities[myChildRelation];
                // The filter applies only to the first entity's child relations. Deeper levels are
                // called with null, so they clone every child relation.
                if (myRelationFilter == null || myRelationFilter.isRelationAllowed(myChildRelation))
                {
                    foreach (IEntityCore childEntityInCollection in childEntityCollection)
                    {
                        // The returned clone is discarded here. It gets linked to this clone
                        // through its own parent step, when this entity appears among its parents
                        // and is already cached.
                        CloneEntityAsNewCommon(childEntityInCollection, myCloneLevel, RequirePrefetch, null);
                    }
                }
            }
            return returnEntity;
        }


        #endregion

    }
}
