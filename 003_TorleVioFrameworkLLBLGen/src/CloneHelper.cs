using SD.LLBLGen.Pro.ORMSupportClasses;
using TorleVio.Framework.LLBLGen.Graph;

namespace TorleVio.Framework.LLBLGen
{
    /// <summary>
    /// Copies entities: a whole graph as it is, or one entity as a new one.
    /// </summary>
    public static class CloneHelper
    {
        /// <summary>
        /// How much CloneManager copies as new: the entity alone (still linked to its parents), or
        /// the entity and its children.
        /// </summary>
        public enum CloneNewEntityLevel
        {
            SingleEntityOnly,
            EntityAndChildren
        }

        /// <summary>
        /// Deep copy of the entity and all it reaches, through a binary round trip; each copy keeps
        /// the ObjectID of its original.
        /// </summary>
        public static IGraphManagedEntity CloneEntityGraph(IGraphManagedEntity entityToClone)
        {
            return (IGraphManagedEntity)TorleVio.Framework.Support.Serialization.CloneHelper.CloneObjectBinary(entityToClone);
        }

        /// <summary>
        /// A new entity of the same type from its factory, given the values of the fields that are
        /// neither primary key nor read-only; related entities are not copied.
        /// </summary>
        public static T CloneSingleEntityAsNew<T>(IEntityCore entityToClone) where T : IEntityCore
        {
            T newEntity = (T)LLBLGenCommon.CreateEntity(entityToClone.GetType());
            foreach (IEntityFieldCore field in LLBLGenCommon.GetEntityFields(entityToClone))
            {
                if (!field.IsPrimaryKey && !field.IsReadOnly)
                    newEntity.SetNewFieldValue(field.Name, field.CurrentValue);
            }
            return newEntity;
        }
    }
}
