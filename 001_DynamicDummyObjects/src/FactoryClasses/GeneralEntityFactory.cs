using System;

namespace DynamicDummyObjects.FactoryClasses
{
	/// <summary>
	/// General entity factory class used to produce entity objects. Also functions as the CreateEntity factory for the AdapterObjectFactory.
	/// </summary>
	[Serializable()]
	public class GeneralEntityFactory
	{
		/// <summary>CreateEntity method used to produce new entity objects, based on the entity type value passed in. Within the inheritance structure, subtypes are 
		/// returned instead of the super type, except if the super type itself is requested.</summary>
		/// <param name="entityTypeToCreate">Entity type of the entity to produce instance for.</param>
		/// <returns>A new, empty entity of the type requested</returns>
		public static SD.LLBLGen.Pro.ORMSupportClasses.IEntity2 Create(EntityType entityTypeToCreate)
		{
			// Stays null for entity types that have no case below.
			SD.LLBLGen.Pro.ORMSupportClasses.IEntityFactory2 factoryToUse = null;
			switch((int)entityTypeToCreate)
			{
				// The switch is on the int value, so any int cast to the enum reaches this point
				// without validation.
				case (int)DynamicDummyObjects.EntityType.OrderDetailEntity:
					factoryToUse = new DynamicDummyObjects.FactoryClasses.OrderDetailEntityFactory();
					break;
			}

			// Returns null instead of throwing for an unknown type; callers that dereference the
			// result will fail there.
			return (factoryToUse != null) ? factoryToUse.Create() : null;
		}
	}
}
