/*
 * Extends ITreeEntity with settable string ID and ParentID properties.
 */
using SD.LLBLGen.Pro.ORMSupportClasses;
namespace TorleVio.Framework.LLBLGen.UnOrganized
{
    public interface ITreeEntityParent : ITreeEntity
    {
        string ID { get; set; }
        string ParentID { get; set; }
    }
}
