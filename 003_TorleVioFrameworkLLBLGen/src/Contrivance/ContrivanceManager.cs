/*
 * Base for the per-entity manager that gives an entity a contrived primary key, held as SQL text
 * rather than as key values. A subclass supplies the preview adapter, a SQL generator whose
 * recorded SqlCommands the methods read back. Init attaches the entity. BuildArtificialPK, or
 * ConstructContrivedPk around it, fills ContrivedPk. The other two public methods turn a relation
 * and an entity's key into a predicate bucket or a one-field SQL call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SD.LLBLGen.Pro.ORMSupportClasses;
using TorleVio.Framework.LLBLGen.DataAccess;
using TorleVio.Framework.LLBLGen.Helpers;
using System.Data;
using TorleVio.Framework.LLBLGen.DataAccess.Functions;

namespace TorleVio.Framework.LLBLGen.Contrivance
{
    [Serializable]
    public abstract class ContrivanceManager : IContrivanceManager
    {
        private IContrivableEntity _entity;
        private bool _isContrived;
        private Dictionary<string, string> _contrivedPk;


        #region IContrivanceManager Members

        /// <summary>
        /// Called once per ConstructSqlForFieldUsingRelation and disposed there, so each call must
        /// hand out an adapter that may be disposed afterwards.
        /// </summary>
        protected abstract ISqlGeneratorAdapter GetPreviewAdapter();

        public IContrivableEntity Entity
        {
            get { return _entity; }
            set { _entity = value; }
        }

        public void Init(IContrivableEntity entity)
        {
            Entity = entity;
        }

        public bool IsContrived
        {
            get { return _isContrived; }
            private set { _isContrived = value; }
        }

        /// <summary>
        /// Returns a one-entry dictionary and also stores it in ContrivedPk: the relation's primary
        /// key field name mapped to SQL text. For example, a relation whose key field is named
        /// CustomerId yields CustomerId mapped to the generator's last SQL command.
        /// </summary>
        public Dictionary<string, string> BuildArtificialPK(IContrivableEntity startEntity, IEntityRelation relation, ISqlGeneratorAdapter generator)
        {
            Dictionary<string, string> buildPK = new Dictionary<string, string>();

            // Build all keys for single calculation
            IRelationPredicateBucket filter = new RelationPredicateBucket();
            filter.Relations.Add(relation);

            //apply our Primary keys
            object keyValue = null;
            // Only the non-contrived path exists; a contrived start entity throws
            // NotImplementedException.
            if (!IsContrived)
            {
                foreach (IEntityFieldCore field in startEntity.PrimaryKeyFields)
                {
                    // Each key field becomes an equality predicate on the start entity's current
                    // value. The cast requires the key fields to be adapter-style EntityField2
                    // fields.
                    keyValue = LLBLGenCommon.GetEntityField(startEntity, field.FieldIndex).CurrentValue;
                    filter.PredicateExpression.Add((EntityField2)field == keyValue);
                }
            }
            else
            {
                throw new NotImplementedException();
            }

            DynamicListHelper.GetIDsFromRelatedEntity(filter, generator);

            string fieldName = LLBLGenCommon.GetPrimaryKeyFieldName(relation);
            
            // The value is the generator's most recent command, so it depends on
            // GetIDsFromRelatedEntity being the last call to record one.
            string value = generator.SqlCommands.Last();
            buildPK.Add(fieldName, value);

            ContrivedPk = buildPK;
            
            return buildPK;
        }

        /// <summary>
        /// Joins across the relation, filtered by the given entity's primary key values.
        /// </summary>
        public IRelationPredicateBucket ConstructPredicateBucketUsingRelation(IEntity2 nonContrivedEntity, IEntityRelation relation)
        {
            IRelationPredicateBucket filter = new RelationPredicateBucket();
            filter.Relations.Add(relation);
            foreach (IEntityFieldCore field in nonContrivedEntity.PrimaryKeyFields)
            {
                // Builds the same filter as BuildArtificialPK, but reads CurrentValue directly
                // from the key field objects.
                filter.PredicateExpression.Add((EntityField2)field == field.CurrentValue);
            }
            return filter;
        }

        /// <summary>
        /// The SQL, as the preview adapter records it, that reads the field at fieldIndex of the
        /// entity the relation reaches from the given entity.
        /// </summary>
        public RawSqlDbCall ConstructSqlForFieldUsingRelation(IEntity2 nonContrivedEntity, IEntityRelation relation, int fieldIndex)
        {
            IEntity2 relatedEntity = (IEntity2)LLBLGenCommon.CreateEntityUsingRelation(relation, nonContrivedEntity.GetType());
            IEntityFields2 fields = new EntityFields2(1);
            // A one-field list: only the requested field of the related entity is selected.
            fields.DefineField(relatedEntity.Fields[fieldIndex], 0);
            using (ISqlGeneratorAdapter generator = GetPreviewAdapter())
            {
                // Runs with no row limit, no sort clauses and duplicates allowed; the SQL it
                // produces is then read back from the generator's command list.
                generator.FetchTypedList(fields, new DataTable(), ConstructPredicateBucketUsingRelation(nonContrivedEntity, relation), 0, null, true);
                return new RawSqlDbCall(generator.SqlCommands.Last());
            }
        }

        public void ConstructContrivedPk(IContrivableEntity startEntity, IEntityRelation relation, ISqlGeneratorAdapter generator)
        {
            // Discards the returned dictionary; callers read it back through ContrivedPk.
            BuildArtificialPK(startEntity, relation, generator);
        }

        public Dictionary<string, string> ContrivedPk
        {
            get { return _contrivedPk; }
            private set { _contrivedPk = value; }
        }

        #endregion
    }
}
