/*
 * Five unnumbered modes, so PreventConflictsNoSiblings is zero and the default.
 */
namespace TorleVio.Framework.LLBLGen.Graphs
{
    public enum GraphConcurrencyMode
    {
        PreventConflictsNoSiblings,
        PreventConflictsNoEditingParents,
        AllowConflictsLastWriteWins,
        AllowConflictsFirstWriteWins,
        RejectChangesIfServerVersionHasChangedFirstWriteWins
    }
}
