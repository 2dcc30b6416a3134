/*
 * Lets an object load its default values on request.
 */
namespace TorleVio.Framework.LLBLGen
{
    public interface IDefaultValues
    {
        void LoadDefaultValues();
    }
}
