/*
 * Delete or Undelete; Delete is zero, the default value.
 */
namespace TorleVio.Framework.LLBLGen.Graphs
{
    public enum EntityGraphDeleteActionType
    {
        Delete,
        Undelete
    }
}
