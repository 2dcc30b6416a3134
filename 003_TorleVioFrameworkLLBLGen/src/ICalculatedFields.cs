/*
 * Declares three contracts for calculated fields. The first is for objects that refresh them, the
 * second for objects that hand out a container of them, and the third for the container that
 * collects them as EntityProperty items.
 */
using System.Collections.Generic;
using SD.LLBLGen.Pro.ORMSupportClasses;

namespace TorleVio.Framework.LLBLGen
{
    public interface IUpdateCalculatedFields
    {
        void UpdateCalculatedFields();
    }
}

namespace TorleVio.Framework.LLBLGen
{
    public interface ICalculatedFields
    {
        ICalculatedFieldsContainer GetCalculatedFieldsContainer();
    }
}

namespace TorleVio.Framework.LLBLGen
{
    public interface ICalculatedFieldsContainer
    {
        void Add(EntityProperty argCalculatedField);
        IList<EntityProperty> CalculatedFields { get; }
    }
}
