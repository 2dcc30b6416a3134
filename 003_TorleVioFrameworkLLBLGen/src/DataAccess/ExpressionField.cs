/*
 * Lets a named field be built from an expression rather than a mapped column; the name and
 * expression go straight to EntityField2.
 */
using SD.LLBLGen.Pro.ORMSupportClasses;

namespace TorleVio.Framework.LLBLGen.DataAccess
{
    public class ExpressionField : EntityField2
    {
        public ExpressionField(string name, IExpression expressionToUse) : base(name, expressionToUse) { }
    }
}
