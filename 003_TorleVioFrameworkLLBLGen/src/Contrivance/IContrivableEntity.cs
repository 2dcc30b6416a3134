/*
 * Declares an editable adapter-style entity that carries a settable contrivance manager.
 */
using SD.LLBLGen.Pro.ORMSupportClasses;
using System.ComponentModel;

namespace TorleVio.Framework.LLBLGen.Contrivance
{
    public interface IContrivableEntity : IEntity2, IEntityCore, IEditableObject
    {
        IContrivanceManager ContrivanceManager { get; set; }
    }
}
