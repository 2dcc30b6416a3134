using SD.LLBLGen.Pro.ORMSupportClasses;

namespace TorleVio.Framework.LLBLGen
{
    /// <summary>
    /// An adapter typed view that can be fetched by a full-text search over its fields.
    /// </summary>
    public interface IFullTextTypedView : ITypedView2, IFullTextObject
    {
    }
}
