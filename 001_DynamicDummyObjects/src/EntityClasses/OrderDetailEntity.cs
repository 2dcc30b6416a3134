using System;
using System.Collections.Generic;
using System.ComponentModel;
using SD.LLBLGen.Pro.ORMSupportClasses;
using DynamicDummyObjects.HelperClasses;
using DynamicDummyObjects.RelationClasses;

namespace DynamicDummyObjects.EntityClasses
{
	/// <summary>
	/// Entity class which represents the entity 'OrderDetailEntity'.<br/><br/>
	/// </summary>
	[Serializable]
	public class OrderDetailEntity : CommonEntityBase, System.Runtime.Serialization.ISerializable
	{
	
		/// <summary>
		/// Static and shared by every instance; filled once by the static constructor.
		/// </summary>
		private static Dictionary<string, string> _customProperties;
		/// <summary>
		/// Keyed by field name; each field gets its own empty inner dictionary.
		/// </summary>
		private static Dictionary<string, Dictionary<string, string>> _fieldsCustomProperties;

		/// <summary> Initializes the class by setting up the custom properties.</summary>
		static OrderDetailEntity()
		{
			// Runs before any instance exists, so the custom property getters never return null.
			SetupCustomPropertyHashtables();
		}

		/// <summary>CTor</summary>
		public OrderDetailEntity() : base("OrderDetailEntity")
		{
			// Passing null leaves the entity without a custom validator.
			InitClassEmpty(null, CreateFields());
		}

		/// <summary>CTor</summary>
		/// <param name="fields">Fields object to set as the fields for this entity.</param>
		/// <remarks>Only useful in entity inheritance scenarios, when a task-specific fields object is used by an inheriting entity.</remarks>
		public OrderDetailEntity(IEntityFields2 fields) : base("OrderDetailEntity")
		{
			// The fields passed in are used unchanged; their layout must match
			// OrderDetailFieldIndex or the property getters read the wrong slots.
			InitClassEmpty(null, fields);
		}

		/// <summary>CTor</summary>
		/// <param name="validator">The custom validator object for this OrderDetailEntity</param>
		public OrderDetailEntity(IValidator validator) : base("OrderDetailEntity")
		{
			// A new fields set is built even when a validator is given.
			InitClassEmpty(validator, CreateFields());
		}
				
		/// <summary>CTor which sets the PK value of the new entity.</summary>
		/// <param name="id">PK value for this OrderDetail object</param>
		public OrderDetailEntity(System.Guid id) : base("OrderDetailEntity")
		{
			// Init must run before the id is set, because SetValue needs Fields to be assigned.
			InitClassEmpty(null, CreateFields());
			// Setting the id goes through SetValue, so the new entity sees a field change just as
			// any user assignment would.
			this.Id = id;
		}
				
		/// <summary>CTor which sets the PK value of the new entity.</summary>
		/// <param name="id">PK value for this OrderDetail object</param>
		/// <param name="validator">The custom validator object for this OrderDetailEntity</param>
		public OrderDetailEntity(System.Guid id, IValidator validator) : base("OrderDetailEntity")
		{
			// The order matches the id-only constructor: fields first, then the primary key.
			InitClassEmpty(validator, CreateFields());
			// The id is assigned after the validator is installed, so the validator sees this
			// change.
			this.Id = id;
		}
		
		/// <summary>Protected CTor for deserialization</summary>
		/// <param name="info">Serialization info</param>
		/// <param name="context">Serialization context</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected OrderDetailEntity(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
		{
			// With Fast optimization the base class restores the state itself, so fixup runs only
			// for other modes.
			if(SerializationHelper.Optimization != SerializationOptimization.Fast)
			{
				// Fixup needs field metadata, supplied by the shared field info provider.
				base.FixupDeserialization(FieldInfoProviderSingleton.GetInstance());
			}
		}
		
		/// <summary>Performs the desync setup when a varchar / char fk field is set.</summary>
		/// <param name="fieldIndex">Index of the field which was set.</param>
		protected override void PerformDesyncSetupFKFieldChange(int fieldIndex)
		{
			// Only passes to the base class; this entity has no foreign key fields of its own.
			base.PerformDesyncSetupFKFieldChange(fieldIndex);
		}
		
		/// <summary>Gets the inheritance info provider instance of the project this entity instance is part of</summary>
		/// <returns>Inheritance info provider instance.</returns>
		protected override IInheritanceInfoProvider GetInheritanceInfoProvider()
		{
			// Must match the provider used by the factories so hierarchy answers agree.
			return DynamicDummyObjects.HelperClasses.InheritanceInfoProviderSingleton.GetInstance();
		}

		/// <summary>Sets the related entity property to the entity specified. This entity has no related entities, so nothing is done.</summary>
		/// <param name="propertyName">Name of the property.</param>
		/// <param name="entity">Entity to set as an related entity</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void SetRelatedEntityProperty(string propertyName, IEntity2 entity)
		{
		}

		/// <summary>Gets the relation corresponding with the CLR field name specified</summary>
		/// <param name="fieldName">Name of the CLR field</param>
		/// <returns>The relations targeted by the field.</returns>
		public override RelationCollection GetRelationsForFieldOfType(string fieldName)
		{
			// Forwards to the static version so instance and static callers get the same result.
			return GetRelationsForField(fieldName);
		}

		/// <summary>Gets the relation corresponding with the CLR field name specified, static version</summary>
		/// <param name="fieldName">Name of the CLR field</param>
		/// <returns>The relations targeted by the field.</returns>
		public static RelationCollection GetRelationsForField(string fieldName)
		{
			// Always empty because this entity has no relations; a new collection is returned on
			// each call.
			return new RelationCollection();
		}

		/// <inheritdoc/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override bool CheckOneWayRelations(string propertyName)
		{
			return base.CheckOneWayRelations(propertyName);
		}
		
		/// <summary>Sets a related entity. Used by the .NET databinding model.</summary>
		/// <param name="relatedEntity">Related entity to set the relation with</param>
		/// <param name="fieldName">Name of the CLR field of the foreign key field used in the relation referenced by relatedEntity</param>
		/// <remarks>No precondition checks for CLR fields which point to related entities are performed.</remarks>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void SetRelatedEntity(IEntity2 relatedEntity, string fieldName)
		{
		}
		
		/// <summary>Unsets a related entity. Used by the .NET databinding model.</summary>
		/// <param name="relatedEntity">Entity to unset as related entity</param>
		/// <param name="fieldName">Name of the CLR field of the foreign key field used in the relation referenced by relatedEntity</param>
		/// <param name="signalRelatedEntityManyToOne">Whether to signal the related entity that there's n:1 relation coming from that entity if it's a 1:1 relation.</param>
		/// <remarks>No precondition checks for CLR fields which point to related entities are performed.</remarks>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void UnsetRelatedEntity(IEntity2 relatedEntity, string fieldName, bool signalRelatedEntityManyToOne)
		{
		}
		
		/// <summary>Gets a list of all entities this entity has a relation with, where the PKField in the relation is present in the FKFields of this entity</summary>
		/// <returns>List with related entities this entity depends on. </returns>
		public override List<IEntity2> GetDependingRelatedEntities()
		{
			// No related entities, so callers always get a new empty list.
			return new List<IEntity2>();
		}
		
		/// <summary>Gets a list of all entities this entity has a relation with, where the FKFields are present in the PKField of this entity</summary>
		/// <returns>List with related entities which depend on this entity. </returns>
		public override List<IEntity2> GetDependentRelatedEntities()
		{
			// Empty for the same reason; a new list is returned on each call so callers can change
			// it.
			return new List<IEntity2>();
		}
		
		/// <summary>Gets a list of all entity collections stored as member variables in this entity.</summary>
		/// <returns>A list of the member entity collections of this entity</returns>
		public override List<IEntityCollection2> GetMemberEntityCollections()
		{
			// The entity holds no member collections, so this is always empty.
			return new List<IEntityCollection2>();
		}

		/// <summary>Performs the serialization and optional fixup for serialization of this object.</summary>
		/// <param name="info">Parameter for ISerializable interface.</param>
		/// <param name="context">Parameter for ISerializable interface.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		{
			// This branch is empty; no fixup data is added before the base writes the object.
			if(SerializationHelper.Optimization != SerializationOptimization.Fast)
			{	// No fixup created by default.
			}
			
			// The base class writes all field state, so the branch above has no effect on the
			// output.
			base.GetObjectData(info, context);
		}

		/// <summary>Tests on the original value of the field which fieldindex is passed in, whether this value is NULL.</summary>
		/// <param name="fieldIndex">Index of the field</param>
		/// <returns>true if the field with the passed in index has an original value of NULL, false otherwise</returns>
		public bool TestOriginalFieldValueForNull(OrderDetailFieldIndex fieldIndex)
		{
			// Reads the field's IsNull flag, which the method summary treats as the original
			// value's null state rather than the current value.
			return (this.Fields[(int)fieldIndex].IsNull);
		}

		/// <summary>Tests on the field which fieldindex is passed in, whether its value is NULL.</summary>
		/// <param name="fieldIndex">Index of the field</param>
		/// <returns>true if the field with the passed in is indirectly set to NULL by using a special constant in LLBLGen Pro </returns>
		public bool TestCurrentFieldValueForNull(OrderDetailFieldIndex fieldIndex)
		{
			// Differs from the check above by testing the current value.
			return (base.CheckIfCurrentFieldValueIsNull((int)fieldIndex));
		}

		/// <summary>Gets all relations of this entity, as well as the relations of subtypes of this entity</summary>
		public override List<IEntityRelation> GetAllRelations() 
		{ 
			// A new relations object is created on each call; the result is always empty.
			return new OrderDetailRelations().GetAllRelations();
		}


		#region Class Property Declarations
		/// <summary>Returns a new instance of the relation factory class for OrderDetailEntity</summary>
		public static DynamicDummyObjects.RelationClasses.OrderDetailRelations Relations { get { return new DynamicDummyObjects.RelationClasses.OrderDetailRelations(); } }


		/// <summary>Returns the custom properties hashtable of the entity OrderDetailEntity</summary>
		public static Dictionary<string, string> CustomProperties {get { return _customProperties;}}
		/// <summary>Returns the custom properties hashtable of the entity OrderDetailEntity</summary>
		[System.Xml.Serialization.XmlIgnore]
		[Browsable(false)]
		public override Dictionary<string, string> CustomPropertiesOfType { get { return OrderDetailEntity.CustomProperties;}}

		/// <summary>Returns the custom properties hashtable per field of the entity OrderDetailEntity</summary>
		public static Dictionary<string, Dictionary<string, string>> FieldsCustomProperties {get { return _fieldsCustomProperties;}}
		/// <summary>Returns the custom properties hashtable per field of the entity OrderDetailEntity</summary>
		[Browsable(false)]
		[System.Xml.Serialization.XmlIgnore]
		public override Dictionary<string, Dictionary<string, string>> FieldsCustomPropertiesOfType { get { return OrderDetailEntity.FieldsCustomProperties;}}

		/// <summary>The Id property of the Entity OrderDetail<br/><br/></summary>
		/// <remarks>Mapped on  table field: "OrderDetail"."Id".<br/>
		/// Table field type characteristics (type, precision, scale, length): UniqueIdentifier, 0, 0, 16.<br/>
		/// Table field behavior characteristics (is nullable, is readonly): Not Nullable, ReadWrite</remarks>
		public virtual System.Guid Id
		{
			// The cast unboxes directly, so a field holding null or another type throws here.
			get { return (System.Guid)GetValue((int)OrderDetailFieldIndex.Id, true); }
			set	{ SetValue((int)OrderDetailFieldIndex.Id, value); }
		}

		/// <summary>The Quantity property of the Entity OrderDetail<br/><br/></summary>
		/// <remarks>Mapped on  table field: "OrderDetail"."Quantity".<br/>
		/// Table field type characteristics (type, precision, scale, length): Int, 0, 0, 4.<br/>
		/// Table field behavior characteristics (is nullable, is readonly): Not Nullable, ReadWrite</remarks>
		public virtual System.Int32 Quantity
		{
			// Unboxing needs an exact Int32; a boxed value of any other type throws
			// InvalidCastException.
			get { return (System.Int32)GetValue((int)OrderDetailFieldIndex.Quantity, true); }
			set	{ SetValue((int)OrderDetailFieldIndex.Quantity, value); }
		}

		/// <summary>The Price property of the Entity OrderDetail<br/><br/></summary>
		/// <remarks>Mapped on  table field: "OrderDetail"."Price".<br/>
		/// Table field type characteristics (type, precision, scale, length): Decimal, 5, 2, 9.<br/>
		/// Table field behavior characteristics (is nullable, is readonly): Not Nullable, ReadWrite</remarks>
		public virtual System.Decimal Price
		{
			// Mapped to Decimal(5,2), so stored values run up to 999.99.
			get { return (System.Decimal)GetValue((int)OrderDetailFieldIndex.Price, true); }
			set	{ SetValue((int)OrderDetailFieldIndex.Price, value); }
		}

		/// <summary>The DiscountPercentage property of the Entity OrderDetail<br/><br/></summary>
		/// <remarks>Mapped on  table field: "OrderDetail"."DiscountPercentage".<br/>
		/// Table field type characteristics (type, precision, scale, length): Decimal, 5, 2, 9.<br/>
		/// Table field behavior characteristics (is nullable, is readonly): Not Nullable, ReadWrite</remarks>
		public virtual System.Decimal DiscountPercentage
		{
			// Also Decimal(5,2), so a percentage such as 12.50 fits with two decimals and 999.99
			// is the upper limit.
			get { return (System.Decimal)GetValue((int)OrderDetailFieldIndex.DiscountPercentage, true); }
			set	{ SetValue((int)OrderDetailFieldIndex.DiscountPercentage, value); }
		}

		/// <summary>The Subtotal property of the Entity OrderDetail<br/><br/></summary>
		/// <remarks>Mapped on  table field: "OrderDetail"."Subtotal".<br/>
		/// Table field type characteristics (type, precision, scale, length): Decimal, 5, 2, 9.<br/>
		/// Table field behavior characteristics (is nullable, is readonly): Not Nullable, ReadWrite</remarks>
		public virtual System.Decimal Subtotal
		{
			// Stored, not computed here; Decimal(5,2) limits it to 999.99, so for example a
			// quantity of 10 at 150.00 would not fit.
			get { return (System.Decimal)GetValue((int)OrderDetailFieldIndex.Subtotal, true); }
			set	{ SetValue((int)OrderDetailFieldIndex.Subtotal, value); }
		}



		/// <summary>Returns true if the current instance is in a hierarchy (it is part of an inheritance hierarchy) and is a sub-type in that hierarchy.</summary>
		/// <remarks>When false is returned, this object is part of an inheritance hierarchy and is the root type in that hierarchy.</remarks>
		protected override bool LLBLGenProIsSubType
		{
			// Not in any hierarchy, so this is never a subtype.
			get { return false;}
		}


		/// <summary>Returns the hierarchy type this instance is in</summary>
		protected override InheritanceHierarchyType LLBLGenProIsInHierarchyOfType
		{
			// Signals the runtime that no type filters or hierarchy joins are needed.
			get { return InheritanceHierarchyType.None;}
		}

		/// <summary>Returns the actual entity type value of the instance within the inheritance hierarchy</summary>
		[Browsable(false)]
		[System.Xml.Serialization.XmlIgnore]
		public override int LLBLGenProEntityTypeValue { get { return (int)DynamicDummyObjects.EntityType.OrderDetailEntity;}}
		#endregion

		#region Builder methods

		/// <summary>Inits the class and its properties.</summary>
		protected virtual void InitClassMembers()
		{
			// Injection runs before the completion hook, so the hook already sees injected
			// members.
			PerformDependencyInjection();
			
			OnInitClassMembersComplete();
		}

		
		/// <summary>Initializes all internal values of this entity's hashtables</summary>
		private static void SetupCustomPropertyHashtables()
		{
			// Both dictionaries are replaced; this runs only from the static constructor.
			_customProperties = new Dictionary<string, string>();
			_fieldsCustomProperties = new Dictionary<string, Dictionary<string, string>>();
			// The keys must match the property names, and a duplicate key would throw during type
			// initialization.
			_fieldsCustomProperties.Add("Id", new Dictionary<string, string>());
			_fieldsCustomProperties.Add("Quantity", new Dictionary<string, string>());
			_fieldsCustomProperties.Add("Price", new Dictionary<string, string>());
			_fieldsCustomProperties.Add("DiscountPercentage", new Dictionary<string, string>());
			_fieldsCustomProperties.Add("Subtotal", new Dictionary<string, string>());
		}
		/// <summary>Initializes the class with empty data, as if it is a new Entity.</summary>
		/// <param name="validator">The validator object for this OrderDetailEntity</param>
		/// <param name="fields">Fields of this entity</param>
		protected virtual void InitClassEmpty(IValidator validator, IEntityFields2 fields)
		{
			// The order below matters: the initializing hook runs before fields exist, and the
			// initialized hook runs after injection.
			OnInitializing();
			// Fields must be set before IsNew and before any member init that reads values.
			this.Fields = fields;
			this.IsNew = true;
			
			// May be null, meaning no custom validation.
			this.Validator = validator;


			// Runs after fields and validator are set, so injection can rely on them.
			InitClassMembers();

			OnInitialized();
		}
		#endregion

		/// <summary>Creates new fields collection for this entity's type.</summary>
		/// <returns>Fields collection for this entity</returns>
		protected virtual IEntityFields2 CreateFields()
		{
			// Builds fields from the entity type enum value, matching the factory's CreateFields.
			return DynamicDummyObjects.FactoryClasses.EntityFieldsFactory.CreateEntityFieldsObject(DynamicDummyObjects.EntityType.OrderDetailEntity);
		}

		/// <summary>Implements the factory creation method for the CreateTypeDefaultValueProvider method of the EntityBase class. Is a factory method for ITypeDefaultValue implementation objects.</summary>
		/// <returns>New ready to use object reference implementing ITypeDefaultValue.</returns>
		protected override ITypeDefaultValue CreateTypeDefaultValueProvider()
		{
			// A new provider instance is returned on every call.
			return new DynamicDummyObjects.HelperClasses.TypeDefaultValue();
		}

		/// <summary>Creates a new instance of the factory related to this entity</summary>
		/// <returns>New factory for entities of type OrderDetailEntity</returns>
		protected override IEntityFactory2 CreateEntityFactory()
		{
			// Taken from the library cache, so entities share one factory instance instead of
			// making a new one each time.
			return SD.LLBLGen.Pro.ORMSupportClasses.EntityFactoryCache2.GetEntityFactory(typeof(DynamicDummyObjects.FactoryClasses.OrderDetailEntityFactory));
		}

		/// <summary>Is called in the base class constructor to add member entity collections to the member entity collection queue.</summary>
		/// <param name="collectionsQueue">Queue to put member entity collections in.</param>
		protected override void AddToMemberEntityCollectionsQueue(System.Collections.Generic.Queue<IEntityCollection2> collectionsQueue)
		{
			// Only forwards to the base class; with no member collections nothing is added.
			base.AddToMemberEntityCollectionsQueue(collectionsQueue);
		}
		
		/// <summary>Is called in the base class constructor to fill member entity collections from the member entity collection queue.</summary>
		/// <param name="collectionsQueue">Queue to put member entity collections in.</param>
		protected override void GetFromMemberEntityCollectionsQueue(System.Collections.Generic.Queue<IEntityCollection2> collectionsQueue)
		{
			base.GetFromMemberEntityCollectionsQueue(collectionsQueue);
		}
		
		/// <summary>Determines if member entitycollections are populated. If not the entity is considered not populated</summary>
		protected override bool HasPopulatedMemberEntityCollections()
		{
			// The result depends only on the base class because this entity has no collections.
			return base.HasPopulatedMemberEntityCollections();
		}

		/// <summary>Is called in the EntityBase due to deserialization. Will create a queue of member entity collections. </summary>
		protected override void CreateMemberEntityCollectionsQueue(System.Collections.Generic.Queue<IEntityCollection2> collectionsQueue, System.Collections.Generic.Queue<bool> requiredQueue)
		{
			// Nothing is queued beyond what the base class adds.
			base.CreateMemberEntityCollectionsQueue(collectionsQueue, requiredQueue);
		}

		/// <summary>Gets the data related to entities which are directly and indirectly (2 steps away) related to this entity, without
		/// FK fields being present in this entities' datarow. Used by templates which need more information than this entity itself.</summary>
		public override System.Collections.Generic.Dictionary<string, object> GetRelatedData()
		{
			// No related data exists, so a new empty dictionary is always returned.
			return new Dictionary<string, object>();
		}

		#region Included Code

		/// <summary>Adds an object, which doesn't depend directly on this object (not a sub and not a super) but which is related to this object, to the queue of objects
		/// which have to be processed by the Transaction object.</summary>
		protected override void AddInternalsToContext() 
		{
		}
		#endregion

	}

}// end of namespace
