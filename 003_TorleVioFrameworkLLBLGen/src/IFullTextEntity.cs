using SD.LLBLGen.Pro.ORMSupportClasses;

namespace TorleVio.Framework.LLBLGen
{
    /// <summary>
    /// An adapter entity that can be fetched by a full-text search over its own fields.
    /// </summary>
    public interface IFullTextEntity : IEntity2, IFullTextObject
    {
    }
}
