/*
 * Expanded or Contracted; Expanded is zero, the default value.
 */
namespace TorleVio.Framework.LLBLGen.Graphs
{
    public enum EntityGraphSizeChangedType
    {
        Expanded,
        Contracted
    }
}
