/*
 * Lets an object supply its list of field validators.
 */
using System.Collections.Generic;
using TorleVio.Framework.LLBLGen.Validators;

namespace TorleVio.Framework.LLBLGen
{
    public interface IFieldValidators
    {
        IList<FieldValidatorBase> GetFieldValidators();
    }
}
