using System;
using SD.LLBLGen.Pro.ORMSupportClasses;
using TorleVio.Framework.LLBLGen.DataAccess.Functions;


namespace TorleVio.Framework.LLBLGen.DataAccess
{
    /// <summary>
    /// Creates a field whose value is calculated from a raw sql expression.
    /// </summary>
    public class RawSqlField : ExpressionField
    {
        /// <summary>
        /// Sets the Field to project the data as a field with the alias 'name'
        /// </summary>
        /// <param name="name">Field alias</param>
        /// <param name="sql">RAW SQL for the field</param>
        public RawSqlField(string name, string sql) : base(name, new RawSqlDbCall(sql)) { }

        /// <summary>
        /// The integer is written into the SQL as its ToString text, culture included.
        /// </summary>
        public RawSqlField(string name, int value)
            : base(name, new RawSqlDbCall(value.ToString()))
        { }
    }

    /// <summary>
    /// Emits the value as a quoted SQL string literal; a null becomes an empty literal and each
    /// single quote is doubled, so O'Brien becomes 'O''Brien'.
    /// </summary>
    public class StaticStringField : RawSqlField
    {
        public StaticStringField(string name, string value) : base(name, "'" + (value ?? string.Empty).Replace("'", "''") + "'") { }
    }
}
