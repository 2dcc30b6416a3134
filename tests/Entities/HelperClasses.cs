// Test entity family (adapter template), hand-written in the shape of generated code:
// field metadata, the collection class, the factory and the relations of Customer 1:n Order 1:n OrderLine
// and of Category 1:n Category.
using System;
using System.Collections.Generic;
using SD.LLBLGen.Pro.ORMSupportClasses;
using TorleVio.Tests.Entities.EntityClasses;

namespace TorleVio.Tests.Entities.HelperClasses
{
	/// <summary>Field metadata of the family's entities.</summary>
	public class FieldInfoProvider : FieldInfoProviderBase
	{
		/// <summary>
		/// This single shared instance serves the entity constructors, the factories and Field().
		/// </summary>
		public static readonly FieldInfoProvider Instance = new FieldInfoProvider();

		private FieldInfoProvider()
		{
			InitClass(3);
			// The arguments after the type are primary key, foreign key, read-only, nullable,
			// field index, max length, scale and precision. Indexes restart at 0 with Id for each
			// entity, and the entity properties read their values by these indexes.
			AddElementFieldInfo("CustomerEntity", "Id", typeof(Guid), true, false, false, false, 0, 0, 0, 0);
			AddElementFieldInfo("CustomerEntity", "Name", typeof(string), false, false, false, true, 1, 50, 0, 0);
			AddElementFieldInfo("OrderEntity", "Id", typeof(Guid), true, false, false, false, 0, 0, 0, 0);
			AddElementFieldInfo("OrderEntity", "CustomerId", typeof(Guid), false, true, false, true, 1, 0, 0, 0);
			AddElementFieldInfo("OrderEntity", "Reference", typeof(string), false, false, false, true, 2, 50, 0, 0);
			AddElementFieldInfo("OrderLineEntity", "Id", typeof(Guid), true, false, false, false, 0, 0, 0, 0);
			AddElementFieldInfo("OrderLineEntity", "OrderId", typeof(Guid), false, true, false, true, 1, 0, 0, 0);
			AddElementFieldInfo("OrderLineEntity", "Product", typeof(string), false, false, false, true, 2, 50, 0, 0);
			AddElementFieldInfo("OrderLineEntity", "Quantity", typeof(int), false, false, false, false, 3, 0, 0, 10);
			AddElementFieldInfo("CategoryEntity", "Id", typeof(Guid), true, false, false, false, 0, 0, 0, 0);
			AddElementFieldInfo("CategoryEntity", "ParentId", typeof(Guid), false, true, false, true, 1, 0, 0, 0);
			AddElementFieldInfo("WeightedLineEntity", "Id", typeof(Guid), true, false, false, false, 0, 0, 0, 0);
			AddElementFieldInfo("WeightedLineEntity", "Weight", typeof(double), false, false, false, true, 1, 0, 0, 0);
			// Called once all fields are added, so that GetEntityFields can hand out each entity's
			// complete field set.
			ConstructElementFieldStructures(null);
		}

		/// <summary>
		/// Each call builds a new field object from the registered info, used for relation field
		/// pairs and predicates.
		/// </summary>
		public static EntityField2 Field(string entityName, string fieldName)
		{
			return new EntityField2(Instance.GetFieldInfo(entityName, fieldName));
		}
	}

	/// <summary>The relations, each seen from both ends; MappedFieldName is the navigator.</summary>
	public static class EntityRelations
	{
		/// <summary>
		/// Each relation appears twice: one-to-many from the primary-key side with startIsPkSide
		/// true, and many-to-one from the foreign-key side with false. The navigator name must
		/// match the collection or property name on the entity.
		/// </summary>
		public static readonly EntityRelation CustomerOrders = Relation(RelationType.OneToMany, "Orders", true, "CustomerEntity", "OrderEntity", "CustomerId");
		public static readonly EntityRelation OrderCustomer = Relation(RelationType.ManyToOne, "Customer", false, "CustomerEntity", "OrderEntity", "CustomerId");
		public static readonly EntityRelation OrderOrderLines = Relation(RelationType.OneToMany, "OrderLines", true, "OrderEntity", "OrderLineEntity", "OrderId");
		public static readonly EntityRelation OrderLineOrder = Relation(RelationType.ManyToOne, "Order", false, "OrderEntity", "OrderLineEntity", "OrderId");
		/// <summary>
		/// Category refers to itself, so both ends are CategoryEntity and ParentId is the foreign
		/// key.
		/// </summary>
		public static readonly EntityRelation CategoryChildren = Relation(RelationType.OneToMany, "Children", true, "CategoryEntity", "CategoryEntity", "ParentId");
		public static readonly EntityRelation CategoryParent = Relation(RelationType.ManyToOne, "Parent", false, "CategoryEntity", "CategoryEntity", "ParentId");

		/// <summary>
		/// The primary-key side is always the entity's Id field, and it is added first in the pair,
		/// before the foreign-key field.
		/// </summary>
		private static EntityRelation Relation(RelationType type, string navigator, bool startIsPkSide, string pkEntity, string fkEntity, string fkField)
		{
			EntityRelation relation = new EntityRelation(type, navigator, startIsPkSide);
			relation.AddEntityFieldPair(FieldInfoProvider.Field(pkEntity, "Id"), FieldInfoProvider.Field(fkEntity, fkField));
			return relation;
		}
	}

	[Serializable]
	public class EntityCollection<TEntity> : EntityCollectionBase2<TEntity> where TEntity : EntityBase2, IEntity2
	{
		public EntityCollection(IEntityFactory2 entityFactoryToUse) : base(entityFactoryToUse) { }

		protected EntityCollection(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
	}

	/// <summary>The factory of any entity of the family.</summary>
	[Serializable]
	public class EntityFactory<TEntity> : EntityFactoryCore2 where TEntity : CommonEntityBase, new()
	{
		/// <summary>
		/// The entity name comes from the type name, for example EntityFactory&lt;OrderEntity&gt;
		/// gives "OrderEntity". This matches the names registered in FieldInfoProvider only while
		/// class names equal those names.
		/// </summary>
		public override string ForEntityName { get { return typeof(TEntity).Name; } }
		public override IEntityFields2 CreateFields() { return FieldInfoProvider.Instance.GetEntityFields(null, ForEntityName); }
		public override IEntity2 Create() { return new TEntity(); }
		public override IEntityCollection2 CreateEntityCollection() { return new EntityCollection<TEntity>(this); }
		/// <summary>
		/// The type value is ignored and a TEntity is always created, so there is no inheritance
		/// hierarchy to choose from.
		/// </summary>
		public override IEntity2 CreateEntityFromEntityTypeValue(int entityTypeValue) { return Create(); }
		public override IRelationCollection CreateHierarchyRelations(string objectAlias) { return new RelationCollection(); }
		/// <summary>
		/// Whatever the field values, the same factory is returned, and no type filter or hierarchy
		/// relations are produced.
		/// </summary>
		public override IEntityFactory2 GetEntityFactory(object[] fieldValues, Dictionary<string, int> entityFieldStartIndexesPerEntity) { return this; }
		public override IPredicateExpression GetEntityTypeFilter(bool negate, string objectAlias) { return null; }
	}
}
