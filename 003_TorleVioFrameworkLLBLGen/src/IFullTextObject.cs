/*
 * Declares which entity fields an automatically built full-text query includes, together with the
 * string parameter maps that go with them.
 */
using System.Collections.Generic;
using SD.LLBLGen.Pro.ORMSupportClasses;
using TorleVio.Framework.LLBLGen.Helpers.Predicates;

namespace TorleVio.Framework.LLBLGen
{
    public interface IFullTextObject
    {
        IList<IEntityFieldCore> FullTextFieldsToIncludeInAutoQuery { get; }
        IList<StringParameterMap> Perameters { get; }
    }
}
