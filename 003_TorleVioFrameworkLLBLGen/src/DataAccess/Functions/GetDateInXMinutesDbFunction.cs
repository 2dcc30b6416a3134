/*
 * Builds a SQL DATEADD call that adds the given minutes to the database server's current time.
 */
using SD.LLBLGen.Pro.ORMSupportClasses;

namespace TorleVio.Framework.LLBLGen.DataAccess.Functions
{
    public class GetDateInXMinutesDbFunction : DbFunctionCall
    {
        public GetDateInXMinutesDbFunction( int minutes ) : base( "DATEADD(mi,{0},getdate())", new object[] { minutes } ) { }
    }
}
