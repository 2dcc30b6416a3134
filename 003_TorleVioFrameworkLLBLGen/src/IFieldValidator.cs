/*
 * Declares a validator bound to one entity field. It checks a candidate value for an entity and
 * returns the outcome as event args.
 */
using SD.LLBLGen.Pro.ORMSupportClasses;
using TorleVio.Framework.LLBLGen.Validators;

namespace TorleVio.Framework.LLBLGen
{
    public interface IFieldValidator
    {
        IEntityFieldCore EntityField { get; }
        isValidEventArgs isValid(IEntityCore Entity, object value);
    }
}
