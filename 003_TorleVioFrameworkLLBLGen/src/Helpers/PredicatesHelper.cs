/*
 * Builds LLBLGen FieldCompareSetPredicate objects that test LeftOperand against a subquery over
 * setField with SetOperator.In. When negate is true the test becomes NOT IN. The short overload
 * passes null for the inner filter and for relations.
 */
using System;
using SD.LLBLGen.Pro.ORMSupportClasses;

namespace TorleVio.Framework.LLBLGen.Helpers
{
    public static class PredicatesHelper
    {
        public static FieldCompareSetPredicate BuildINPredicate(IEntityField2 LeftOperand, IEntityField2 setField, Boolean negate)
        {

            IPredicateExpression InnerSelectPredicate = null;
            IRelationCollection relations = null;

            // With both left null, the subquery gets no extra filter and no extra relations.
            return BuildINPredicate(LeftOperand, setField, InnerSelectPredicate, relations, negate);
        }

        public static FieldCompareSetPredicate BuildINPredicate(IEntityField2 LeftOperand, IEntityField2 setField, IPredicateExpression InnerSelectPredicate, IRelationCollection relations, Boolean negate )
        {
                        
            return new FieldCompareSetPredicate(LeftOperand, null, setField, null, SetOperator.In, InnerSelectPredicate, relations, String.Empty, 0, null, negate, null);
        }


    }
}
