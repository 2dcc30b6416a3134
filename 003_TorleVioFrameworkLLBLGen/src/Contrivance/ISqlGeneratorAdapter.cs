using System;
using System.Collections.Generic;
using SD.LLBLGen.Pro.ORMSupportClasses;

namespace TorleVio.Framework.LLBLGen.Contrivance
{
    /// <summary>
    /// This interface provides a nonquerying adapter to give us a ready made
    /// SQL statement.  This is useful when trying to build a raw SQL statement
    /// to call ot any client.  For example building a contrived/artificial PK 
    /// structure.
    /// 
    /// Cannot inherit the DataAccessAdapterBase Adapter because we are using 
    /// low level connector features to build the SQL statement.
    /// 
    /// USING statements are needed to guarentee proper release of memory from
    /// Unmanaged client connections.
    /// </summary>
    
    public interface ISqlGeneratorAdapter : IDataAccessAdapter
    {
        /// <summary>
        /// Commands collected instead of run; SqlGenerated tells listeners when new ones are
        /// available.
        /// </summary>
        IList<string> SqlCommands { get; }
        event EventHandler SqlGenerated;
        void CallSqlGenerated();
    }
}
