/*
 * Extends ITreeEntity with settable integer LeftID and RightID properties.
 */
using SD.LLBLGen.Pro.ORMSupportClasses;
namespace TorleVio.Framework.LLBLGen.UnOrganized
{
    public interface ITreeEntitySet : ITreeEntity
    {
        int LeftID { get; set; }
        int RightID { get; set; }
    }
}
