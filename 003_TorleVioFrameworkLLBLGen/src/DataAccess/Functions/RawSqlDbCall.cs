using SD.LLBLGen.Pro.ORMSupportClasses;


namespace TorleVio.Framework.LLBLGen.DataAccess.Functions
{
    /// Function-like construct to allow functions as described by the Database Flavor of the Generated code.
    public class RawSqlDbCall : DbFunctionCall
    {
        public RawSqlDbCall(string sql) : base(sql, null)
		{
		}

        /// <summary>
        /// The base text is taken with its last two characters cut off and the rest wrapped in
        /// parentheses, so the raw SQL can sit inside a larger expression. For a base text "x()"
        /// the result is "(x)". A base text shorter than two characters makes Substring throw.
        /// </summary>
        public override string ToQueryText(ref int uniqueMarker, bool inHavingClause)
        {
            string retVal = base.ToQueryText(ref uniqueMarker, inHavingClause);
            retVal = string.Format("({0})", retVal.Substring(0, retVal.Length - 2));

            return retVal;
        }
    }
}
