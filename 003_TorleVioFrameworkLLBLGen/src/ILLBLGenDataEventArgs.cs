/*
 * Lets event arguments carry the data-access adapter that handlers should use.
 */
using SD.LLBLGen.Pro.ORMSupportClasses;

namespace TorleVio.Framework.LLBLGen
{
    public interface ILLBLGenDataEventArgs
    {
        IDataAccessAdapter AdapterToUse { get; }
    }
}
