/*
 * Declares an empty class that has only a parameterless constructor and holds no state.
 */
using System.Data.Common;
using SD.LLBLGen.Pro.ORMSupportClasses;

namespace TorleVio.Framework.LLBLGen.DataAccess
{
    public class EnhancedDataAdapterMaster
    {
        public EnhancedDataAdapterMaster()
        {
        }
    }
}
