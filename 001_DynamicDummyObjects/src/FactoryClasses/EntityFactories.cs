using System;

namespace DynamicDummyObjects.FactoryClasses
{
	/// <summary>Base class for the entity factories which are able to produce IEntityFactory instances for a specific entity.</summary>
	[Serializable()]
	public class EntityFactoryBase2 : SD.LLBLGen.Pro.ORMSupportClasses.EntityFactoryCore2
	{
		/// <summary>
		/// The name is used as the key for inheritance lookups and must equal the entity name the
		/// provider knows.
		/// </summary>
		private string _entityName;
		private EntityType _typeOfEntity;
		/// <summary>CTor</summary>
		/// <param name="entityName">Name of entity.</param>
		/// <param name="typeOfEntity">Type of entity.</param>
		public EntityFactoryBase2(string entityName, EntityType typeOfEntity)
		{
			// Stores the name and type once; neither can be changed afterwards.
			_entityName = entityName;
			_typeOfEntity = typeOfEntity;
		}
		
		/// <summary>Creates a new IEntityFields2 object with the correct number of fields in it for the entity this factory is for</summary>
		/// <returns>Ready to use IEntityFields2 implementation</returns>
		public override SD.LLBLGen.Pro.ORMSupportClasses.IEntityFields2 CreateFields()
		{
			// Fields are built from the entity type value, not the name, so both constructor
			// arguments must refer to the same entity.
			return DynamicDummyObjects.FactoryClasses.EntityFieldsFactory.CreateEntityFieldsObject(_typeOfEntity);
		}
		
		/// <summary>Creates the IEntity object for the enum value passed in: <paramref name="entityTypeValue"/></summary>
		/// <param name="entityTypeValue">The enum value which specifies which entity type to create.</param>
		/// <returns>created entity of type U based on entityTypeValue</returns>
		public override SD.LLBLGen.Pro.ORMSupportClasses.IEntity2 CreateEntityFromEntityTypeValue(int entityTypeValue)
		{
			// The int is cast straight to the enum; a value with no matching case makes the
			// general factory return null.
			return GeneralEntityFactory.Create((DynamicDummyObjects.EntityType)entityTypeValue);
		}
		
		/// <summary>Creates the hierarchy relations for this entity.</summary>
		/// <param name="objectAlias">The object alias.</param>
		/// <returns>
		/// Relations representing the hierarchy of the entity filters as join operands
		/// </returns>
		public override SD.LLBLGen.Pro.ORMSupportClasses.IRelationCollection CreateHierarchyRelations(string objectAlias)
		{
			// Relations are fetched from the shared provider each time using the stored entity
			// name.
			return DynamicDummyObjects.HelperClasses.InheritanceInfoProviderSingleton.GetInstance().GetHierarchyRelations(this._entityName, objectAlias);
		}
		
		/// <summary>Gets the entity factory of the entity to represent by the values in the fieldValues array</summary>
		/// <param name="fieldValues">The field values read from the db.</param>
		/// <param name="entityFieldStartIndexesPerEntity">Start indexes of the fields of the different entity parts in the fieldValues array.</param>
		/// <returns>Entity factory to produce the entity object required</returns>
		public override SD.LLBLGen.Pro.ORMSupportClasses.IEntityFactory2 GetEntityFactory(object[] fieldValues, System.Collections.Generic.Dictionary<string, int> entityFieldStartIndexesPerEntity)
		{
			// The provider can choose a more specific factory based on the values read from the
			// database.
			SD.LLBLGen.Pro.ORMSupportClasses.IEntityFactory2 toReturn = (SD.LLBLGen.Pro.ORMSupportClasses.IEntityFactory2)DynamicDummyObjects.HelperClasses.InheritanceInfoProviderSingleton.GetInstance().GetEntityFactory(this._entityName, fieldValues, entityFieldStartIndexesPerEntity);
			if (toReturn == null)
			{
				// With no subtype match, this factory makes the entity itself.
				toReturn = this;
			}
			return toReturn;
		}
		
		/// <summary>Gets the type of the entity filter to use for this entity if it's a subtype.</summary>
		/// <param name="negate">if set to true, the filter has to create a NOT filter, otherwise a normal filter.</param>
		/// <param name="objectAlias">The object alias.</param>
		/// <returns>
		/// sqlfilter to produce the filter to select the type of the entity of this factory only.
		/// </returns>
		public override SD.LLBLGen.Pro.ORMSupportClasses.IPredicateExpression GetEntityTypeFilter(bool negate, string objectAlias)
		{
			// Uses ForEntityName, which returns the same stored name as _entityName.
			return DynamicDummyObjects.HelperClasses.InheritanceInfoProviderSingleton.GetInstance().GetEntityTypeFilter(this.ForEntityName, objectAlias, negate);
		}

		/// <summary>Gets the name for the entity this factory is for</summary>
		public override string ForEntityName
		{
			get { return _entityName; }
		}
	}

	/// <summary>
	/// Factory class for OrderDetailEntity objects.
	/// </summary>
	[Serializable()]
	public class OrderDetailEntityFactory : EntityFactoryBase2
	{
		/// <summary>CTor</summary>
		public OrderDetailEntityFactory() : base("OrderDetailEntity", EntityType.OrderDetailEntity) {}

		/// <summary>Creates a new, empty entity of the type OrderDetailEntity.</summary>
		/// <returns>A new, empty instance of the type OrderDetailEntity.</returns>
		public override SD.LLBLGen.Pro.ORMSupportClasses.IEntity2 Create()
		{
			// Uses the parameterless constructor, so the new entity starts with fresh fields and
			// IsNew set.
			return new DynamicDummyObjects.EntityClasses.OrderDetailEntity();
		}
		
		/// <summary>Creates a new, empty entity of the type OrderDetailEntity which is a subtype of the entity represented by the IEntityFields2 object passed in.</summary>
		/// <param name="fields">The fields object to base the to create instance on.</param>
		/// <returns>A new, empty instance of the entity of the type of the passed in entity fields object.</returns>
		public override SD.LLBLGen.Pro.ORMSupportClasses.IEntity2 Create(SD.LLBLGen.Pro.ORMSupportClasses.IEntityFields2 fields)
		{
			// The fields passed in are used as they are, with no check that they belong to this
			// entity type.
			return new DynamicDummyObjects.EntityClasses.OrderDetailEntity(fields);
		}

		/// <summary>Creates a new entity collection object</summary>
		/// <returns>A new IEntityCollection2 instance with OrderDetailEntity instances as the type of elements in the collection.</returns>
		public override SD.LLBLGen.Pro.ORMSupportClasses.IEntityCollection2 CreateEntityCollection()
		{
			// The collection receives this factory so elements it creates are OrderDetailEntity
			// instances.
			return new DynamicDummyObjects.HelperClasses.EntityCollection<DynamicDummyObjects.EntityClasses.OrderDetailEntity>(this);
		}
	}
}
