/*
 * Declares the contract behind a contrived or artificial key for an entity. It builds a predicate
 * bucket, or a raw SQL call for one field index, that follows a relation from a non-contrived
 * entity. It also builds or stores a key as a string-to-string dictionary with a SQL-generating
 * adapter. IsContrived and ContrivedPk report the result for the managed Entity.
 */
using System.Collections.Generic;
using SD.LLBLGen.Pro.ORMSupportClasses;
using TorleVio.Framework.LLBLGen.Contrivance;
using TorleVio.Framework.LLBLGen.DataAccess.Functions;

namespace TorleVio.Framework.LLBLGen.Contrivance
{
    public interface IContrivanceManager
    {
        IRelationPredicateBucket ConstructPredicateBucketUsingRelation(IEntity2 nonContrivedEntity, IEntityRelation relation);
        RawSqlDbCall ConstructSqlForFieldUsingRelation(IEntity2 nonContrivedEntity, IEntityRelation relation, int fieldIndex);
        
        void ConstructContrivedPk(IContrivableEntity startEntity, IEntityRelation relation, ISqlGeneratorAdapter generator);

        IContrivableEntity Entity { get; }
        Dictionary<string, string> ContrivedPk { get; }

        Dictionary<string, string> BuildArtificialPK(IContrivableEntity startEntity, IEntityRelation relation, ISqlGeneratorAdapter generator);

        bool IsContrived { get; }
    }
}
