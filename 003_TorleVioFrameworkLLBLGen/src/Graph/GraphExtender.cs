/*
 * Fills in a missing related entity of a contrivable entity across one relation. The new entity
 * gets a contrived key built with the SQL generator adapter given to the constructor.
 */
using System.Linq;
using SD.LLBLGen.Pro.ORMSupportClasses;
using TorleVio.Framework.LLBLGen.Contrivance;
using TorleVio.Framework.LLBLGen.Helpers;
using System;

namespace TorleVio.Framework.LLBLGen.Graph
{
    public class GraphExtender
    {
        private ISqlGeneratorAdapter _adapter;

        public GraphExtender(ISqlGeneratorAdapter adapter)
        {
            Adapter = adapter;
        }

        private ISqlGeneratorAdapter Adapter
        {
            get { return _adapter; }
            set { _adapter = value; }
        }

        public void Extend(IContrivableEntity startEntity, IEntityRelation relation)
        {
            // The relation must start at the start entity's own type; otherwise an
            // ArgumentException is thrown.
            var type = LLBLGenCommon.GetRelationStartEntityType(relation, startEntity.GetType());
            if (!type.Equals(startEntity.GetType()))
                throw new ArgumentException("Relation does not go from StartEntity to RelatedEntity!");
            IEntityCore preparedEntity = LLBLGenCommon.GetRelatedEntity(startEntity, relation);
            // An already related entity is left as it is, so repeated calls add nothing.
            if (preparedEntity != null)
                return;
            // The entity at the other end of the relation must implement IContrivableEntity for
            // this cast to succeed.
            IContrivableEntity nonContrivedEntity = (IContrivableEntity)LLBLGenCommon.CreateEntityUsingRelation(relation, startEntity.GetType());
            // The new entity's own manager records the key SQL, taken from the start entity's key
            // values, before the entity is attached.
            nonContrivedEntity.ContrivanceManager.ConstructContrivedPk(startEntity, relation, Adapter);

            LLBLGenCommon.SetRelatedEntity(startEntity, nonContrivedEntity, relation);
        }
    }
}
