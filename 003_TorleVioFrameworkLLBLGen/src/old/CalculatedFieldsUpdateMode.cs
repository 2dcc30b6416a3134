/*
 * Values start at 1, so default zero matches no member.
 */
namespace TorleVio.Framework.LLBLGen.old
{
    public enum CalculatedFieldsUpdateMode
    {
        None = 1,
        RecursiveParentsOnly = 2,
        AllEntitiesBeingObserved = 3
    }
}
