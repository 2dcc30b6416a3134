/*
 * Stores an entity's contrivance manager in the serialization info under a shared key and reads it
 * back under the same key, so the manager goes with the entity through custom serialization.
 * Serializing throws when no manager is set.
 */
using System;
using System.Runtime.Serialization;
using CF = TorleVio.Framework;
using LLBLOrm = SD.LLBLGen.Pro.ORMSupportClasses;

namespace TorleVio.Framework.LLBLGen.Contrivance
{
    public class ContrivableEntitySerializationHelper
    {

        public static void SerializingEntity(IContrivableEntity calcEntity, SerializationInfo info, StreamingContext context)
        {
            if (calcEntity.ContrivanceManager == null)
                throw new Exception("ContrivanceManager is null.  Please check if dependency injection is functional.");

            info.AddValue(gcConstants.ContrivanceManager, calcEntity.ContrivanceManager);
        }

        public static void DeserializingEntity(IContrivableEntity calcEntity, SerializationInfo info, StreamingContext context)
        {
            // The key must match the one used in SerializingEntity, and the stored value must be a
            // ContrivanceManager for the cast to succeed.
            calcEntity.ContrivanceManager = (ContrivanceManager)info.GetValue(gcConstants.ContrivanceManager, typeof(ContrivanceManager));
        }
    }
}
