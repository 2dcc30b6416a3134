using System.Collections.Generic;
using SD.LLBLGen.Pro.ORMSupportClasses;
namespace TorleVio.Framework.LLBLGen.UnOrganized
{
    /// <summary>
    /// Entity that can sit in a tree, with a parent and a collection of children.
    /// </summary>
    public interface ITreeEntity
    {
        /// <summary>
        /// The name that should be shown alternate to EntityCore.ToString() when the ITreeEntity
        /// is used in List structures. Useful for showing recursive or hierarchical structures.
        /// </summary>
        string TreeName { get; }
        IEntityCollectionCore ChildGroups { get; }
        IEntityCore ParentGroup { get; set; }
    }
}
