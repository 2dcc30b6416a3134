/*
 * Builds an LLBLGen SortExpression on one named field in the given direction. The field comes from
 * a typed view's field info or from an adapter entity's fields.
 */
using TorleVio.Framework.LLBLGen.Helpers;
using SD.LLBLGen.Pro.ORMSupportClasses;

namespace TorleVio.Framework.LLBLGen.Helpers
{
    public class SortHelper
    {
        public static SortExpression CalculateSort(ITypedView2 typedView, string fieldName, SortOperator direction)
        {
            SortExpression expression = null;
            // A null or empty name returns null, not an empty expression, so callers must check
            // the result before applying it.
            if (fieldName != string.Empty && fieldName != null)
            {
                expression = new SortExpression();
                EntityField2 sortField = (EntityField2)typedView.GetFieldsInfo()[fieldName];
                // For example, field "Name" with SortOperator.Ascending becomes one ascending
                // clause on Name.
                expression.Add(sortField | direction);
            }
            return expression;
        }
        public static SortExpression CalculateSort(string fieldName, IEntity2 entity, SortOperator direction)
        {
            SortExpression expression = null;
            if (fieldName != string.Empty && fieldName != null)
            {
                expression = new SortExpression();
                EntityField2 sortField = (EntityField2)entity.Fields[fieldName];
                expression.Add(sortField | direction);
            }
            return expression;
        }
    }
}
