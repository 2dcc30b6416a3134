/*
 * Apply or Cancel; Apply is zero, the default value.
 */
namespace TorleVio.Framework.LLBLGen.Graphs
{
    public enum GraphCloseMethod
    {
        Apply,
        Cancel
    }
}
