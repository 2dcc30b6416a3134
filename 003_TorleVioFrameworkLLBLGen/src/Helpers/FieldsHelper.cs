/*
 * Bridges LLBLGen's two entity models. Each call asks LLBLGenCommon which data access type the
 * entity or field belongs to. SelfServicing objects are cast to IEntity or EntityField, and
 * anything else to IEntity2 or EntityField2. It also fills still-null fields of an entity's helper
 * fields type through reflection.
 */
using System;
using System.Collections.Generic;
using SD.LLBLGen.Pro.ORMSupportClasses;
using System.Reflection;
using TorleVio.Framework.Support.Refection;

namespace TorleVio.Framework.LLBLGen.Helpers
{
    public class FieldsHelper
    {
        /// <summary>
        /// These casts throw InvalidCastException on an object of the other model, so each is used
        /// only after the data access type has been checked.
        /// </summary>
        private static IEntityFields Fields1(IEntityCore myEntity)
        {
            return ((IEntity)myEntity).Fields;
        }
        private static IEntityFields2 Fields2(IEntityCore myEntity)
        {
            return ((IEntity2)myEntity).Fields;
        }
        private static EntityField Field1(IEntityFieldCore myField)
        {
            return (EntityField)myField;
        }
        private static EntityField2 Field2(IEntityFieldCore myField)
        {
            return (EntityField2)myField;
        }

        //Because these two functions don't exist within the same base interfaces (EntityField and EntityField2)
        public static bool GetIsDirty(IEntityCore myEntity)
        {
            if (LLBLGenCommon.GetEntityClassType(myEntity) == LLBLGenCommon.DataAccessType.SelfServicing)
            {
                return Fields1(myEntity).IsDirty;
            }
            else
            {
                return Fields2(myEntity).IsDirty;
            }
        }
        public static void SetIsDirty(IEntityCore myEntity, bool isDirty)
        {
            if (LLBLGenCommon.GetEntityClassType(myEntity) == LLBLGenCommon.DataAccessType.SelfServicing)
            {
                Fields1(myEntity).IsDirty = isDirty;
            }
            else
            {
                Fields2(myEntity).IsDirty = isDirty;
            }
        }
        /// <summary>
        /// The two models name this property differently: SelfServicing has ActualDotNetType and
        /// the other branch uses DataType. SortableManager relies on the result to require a
        /// numeric sort field.
        /// </summary>
        public static Type ActualDotNetType(IEntityFieldCore myField)
        {
            if (LLBLGenCommon.GetEntityClassType(myField) == LLBLGenCommon.DataAccessType.SelfServicing)
            {
                return Field1(myField).ActualDotNetType;
            }
            else
            {
                return Field2(myField).DataType;
            }
        }

        public static void AutomaticallyCreateCalculatedFields(IEntityCore myEntity)
        {
            AutomaticallyCreateCalculatedFields(myEntity.GetType());
        }
        /// <summary>
        /// Resolves the helper fields type from the caller's type and the entity type from that.
        /// Then, for each reflected field, it builds an EntityProperty named after that field.
        /// </summary>
        public static void AutomaticallyCreateCalculatedFields(Type myCallerType)
        {
            Type fieldsType = LLBLGenCommon.GetHelperFieldsType(myCallerType);

            Type entityType = LLBLGenCommon.GetEntityType(fieldsType);
            IList<System.Reflection.FieldInfo> fields = ReflectionHelper.GetFields(fieldsType);

            EntityProperty entityProperty;
            foreach (System.Reflection.FieldInfo field in fields)
            {
                entityProperty = LLBLGenCommon.CreateEntityProperty(entityType, field.Name);
                // Only fields that are still null get set, so values assigned earlier survive
                // repeated calls. The null target reads and writes the field as a static field.
                if (field.GetValue(null) == null)
                {
                    try
                    {
                        field.SetValue(null, entityProperty);
                    }
                    catch (Exception ex)
                    {
                        // Wraps any SetValue failure, such as a field type that cannot hold an
                        // EntityProperty, with the helper type's name and keeps the cause as the
                        // inner exception.
                        throw new Exception("Failed to Automatically Set EntityField on " + fieldsType.Name, ex);
                    }
                }
            }
        }
    }
}
