/*
 * Gives code inside the assembly a contrivance manager typed as the concrete ContrivanceManager
 * class.
 */
using SD.LLBLGen.Pro.ORMSupportClasses;


namespace TorleVio.Framework.LLBLGen.Contrivance
{
    internal interface IContrivableEntityInternal
    {
        ContrivanceManager ContrivanceManager { get; set; }
    }
}
