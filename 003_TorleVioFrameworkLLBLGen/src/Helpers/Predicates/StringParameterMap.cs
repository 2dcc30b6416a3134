using System;
using SD.LLBLGen.Pro.ORMSupportClasses;

namespace TorleVio.Framework.LLBLGen.Helpers.Predicates
{
    /// <summary>
    /// Pairs a named parameter with the entity field whose value replaces it.
    /// </summary>
    public class StringParameterMap
    {
        /// <summary>
        /// The field in the entity to map the parameter to
        /// </summary>
        public IEntityFieldCore EntityField { get; set; }

        /// <summary>
        /// The NAME of the parameter that needs its value replaced by our EntityField
        /// </summary>
        public String ParameterName { get; set; }

        public StringParameterMap(IEntityFieldCore field, String name)
        {
            this.EntityField = field;
            this.ParameterName = name;
        }

    }
}
