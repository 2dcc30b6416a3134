namespace TorleVio.Framework.LLBLGen.Graph.NestedRelations
{
    /// <summary>
    /// A set of nested relations: the sub path below one nested relation.
    /// </summary>
    public interface INestedRelations
    {
    }
}
