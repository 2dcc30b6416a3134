/*
 * Lets an object flag all of its fields as changed in one call.
 */
namespace TorleVio.Framework.LLBLGen
{
    public interface IFlagAllFieldsAsChanged
    {
        void FlagAllFieldsAsChanged();
    }
}
