namespace DynamicDummyObjects.FactoryClasses
{
	/// <summary>Factory class to create new IEntityFields objects for entities stored in collection classes with a certain element type (= correct EntityFields)</summary>
	public class EntityFieldsFactory
	{
		/// <summary>CTor, made private to prevent instantiation.</summary>
		private EntityFieldsFactory()
		{
		}

		/// <summary>Creates a new IEntityFields object using the EntityType as the indicator which to return. </summary>
		/// <param name="relatedEntityType">The element type of the collectionclass to create the IEntityFields object for</param>
		/// <returns>IEntityFields implementation</returns>
		public static SD.LLBLGen.Pro.ORMSupportClasses.IEntityFields2 CreateEntityFieldsObject(EntityType relatedEntityType)
		{
			// Stays null for any entity type without a case below, so callers must check the
			// result.
			SD.LLBLGen.Pro.ORMSupportClasses.IEntityFields2 toReturn = null;
			var infoProvider = HelperClasses.InheritanceInfoProviderSingleton.GetInstance();
			var fieldProvider = HelperClasses.FieldInfoProviderSingleton.GetInstance();
			switch(relatedEntityType)
			{
				case EntityType.OrderDetailEntity:
					// The inheritance provider is passed so the field set is built from this
					// model's hierarchy info.
					toReturn = fieldProvider.GetEntityFields(infoProvider, "OrderDetailEntity");
					break;
				default:
					break;

			}
			return toReturn;
		}
		
		/// <summary>Creates an array with IEntityField2 instances for the entity with the type name specified</summary>
		/// <param name="entityName">shortname of the entity to create the fields for</param>
		/// <returns>filled array with IEntityField instances</returns>
		internal static SD.LLBLGen.Pro.ORMSupportClasses.IEntityFieldCore[] CreateFields(string entityName)
		{
			// Returns the fields as an array of IEntityFieldCore rather than an IEntityFields2
			// collection, for callers that work with raw fields.
			return HelperClasses.FieldInfoProviderSingleton.GetInstance().GetEntityFieldsArray(entityName);
		}
	}
}
