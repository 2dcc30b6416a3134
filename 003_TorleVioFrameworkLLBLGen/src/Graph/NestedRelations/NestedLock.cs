namespace TorleVio.Framework.LLBLGen.Graph.NestedRelations
{
    /// <summary>
    /// One lock step along a relation, made by NestedLocks.Add.
    /// </summary>
    public class NestedLock : NestedRelationBase
    {
    }
}
