/*
 * Copies one entity's values into another entity, or into a newly created instance of the same
 * runtime type. It does this by syncing automatically added mappings from the source (left) to the
 * destination (right).
 */
using SD.LLBLGen.Pro.ORMSupportClasses;
using TorleVio.Framework.Support.Refection;
using TorleVio.Framework.Support.Sync;
using TorleVio.Framework.Support;

namespace TorleVio.Framework.LLBLGen.Helpers
{
    public class EntityHelper
    {
        public static IEntityCore CloneEntity( IEntityCore entityToClone )
        {
            IEntityCore returnEntity = (IEntityCore)entityToClone.GetType().CreateNewObject();

            CloneEntity( entityToClone, returnEntity );

            return returnEntity;

        }

        public static void CloneEntity( IEntityCore entityToClone, IEntityCore destEntity  )
        {

            MappingBase syncMapping = new MappingBase()
            {
                Left = entityToClone,
                Right = destEntity
            };
            // Mappings are added first, so the one-way sync that follows copies from the source
            // into the destination.
            syncMapping.AutoAddMappings();
            syncMapping.Sync( MappingBase.SyncDirection.LeftToRight );
        }
    }
}
