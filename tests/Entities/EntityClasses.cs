// Test entity family (adapter template): CustomerEntity 1:n OrderEntity 1:n OrderLineEntity, with
// m:1 navigators back, and CategoryEntity, whose parent is a category. Navigators and foreign keys
// are kept in sync by the ORM stand-in's EntityBase2.
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using SD.LLBLGen.Pro.ORMSupportClasses;
using TorleVio.Framework.LLBLGen.Graph;
using TorleVio.Tests.Entities.HelperClasses;

namespace TorleVio.Tests.Entities.EntityClasses
{
	/// <summary>New entities get fresh fields, a new Id and IsNew.</summary>
	[Serializable]
	public abstract class CommonEntityBase : EntityBase2, IGraphManagedEntity
	{
		/// <summary>
		/// Every entity of the family registers Id at field index 0, so the fresh Guid set here
		/// gives each new entity its own key. IsNew is set only after fields and key are in place.
		/// </summary>
		protected CommonEntityBase(string name) : base(name)
		{
			Fields = FieldInfoProvider.Instance.GetEntityFields(null, name);
			Fields[0].CurrentValue = Guid.NewGuid();
			IsNew = true;
		}

		/// <summary>
		/// Deserialization leaves the fields to the base class and draws no new Id.
		/// </summary>
		protected CommonEntityBase(SerializationInfo info, StreamingContext context) : base(info, context) { }

		public ISilentEntityGraph EntityGraph { get; set; }

		/// <summary>
		/// The cast to a non-nullable Guid holds because the constructor always fills index 0.
		/// </summary>
		public Guid Id { get { return (Guid)GetValue(0, false); } set { SetValue(0, value); } }

		/// <summary>
		/// These edit hooks do nothing, so edits are neither buffered nor rolled back.
		/// </summary>
		public void BeginEdit() { }
		public void EndEdit() { }
		public void CancelEdit() { }
	}

	[Serializable]
	public class CustomerEntity : CommonEntityBase
	{
		public CustomerEntity() : base("CustomerEntity")
		{
			// The collection is registered under "Orders", the navigator name of CustomerOrders;
			// the Orders property reads it back by that name.
			AddMemberEntityCollection("Orders", new EntityCollection<OrderEntity>(new EntityFactory<OrderEntity>()));
		}

		protected CustomerEntity(SerializationInfo info, StreamingContext context) : base(info, context) { }

		public string Name { get { return (string)GetValue(1, false); } set { SetValue(1, value); } }
		public EntityCollection<OrderEntity> Orders { get { return (EntityCollection<OrderEntity>)GetMemberEntityCollection("Orders"); } }

		/// <summary>
		/// Overrides in the test file replace this list to add audit or hidden relations.
		/// </summary>
		public override List<IEntityRelation> GetAllRelations() { return new List<IEntityRelation> { EntityRelations.CustomerOrders }; }
		protected override IEntityFactory2 CreateEntityFactory() { return new EntityFactory<CustomerEntity>(); }
	}

	[Serializable]
	public class OrderEntity : CommonEntityBase
	{
		public OrderEntity() : base("OrderEntity")
		{
			AddMemberEntityCollection("OrderLines", new EntityCollection<OrderLineEntity>(new EntityFactory<OrderLineEntity>()));
		}

		protected OrderEntity(SerializationInfo info, StreamingContext context) : base(info, context) { }

		/// <summary>
		/// Index 1 is registered as nullable, so CustomerId is null while no customer is linked.
		/// </summary>
		public Guid? CustomerId { get { return (Guid?)GetValue(1, false); } set { SetValue(1, value); } }
		public string Reference { get { return (string)GetValue(2, false); } set { SetValue(2, value); } }
		/// <summary>
		/// "Customer" must equal the navigator of OrderCustomer for the link to resolve.
		/// </summary>
		public CustomerEntity Customer { get { return (CustomerEntity)GetRelatedEntity("Customer"); } set { SetRelatedEntityNavigator(value, "Customer"); } }
		public EntityCollection<OrderLineEntity> OrderLines { get { return (EntityCollection<OrderLineEntity>)GetMemberEntityCollection("OrderLines"); } }

		public override List<IEntityRelation> GetAllRelations() { return new List<IEntityRelation> { EntityRelations.OrderCustomer, EntityRelations.OrderOrderLines }; }
		protected override IEntityFactory2 CreateEntityFactory() { return new EntityFactory<OrderEntity>(); }
	}

	[Serializable]
	public class OrderLineEntity : CommonEntityBase
	{
		public OrderLineEntity() : base("OrderLineEntity") { }

		protected OrderLineEntity(SerializationInfo info, StreamingContext context) : base(info, context) { }

		public Guid? OrderId { get { return (Guid?)GetValue(1, false); } set { SetValue(1, value); } }
		public string Product { get { return (string)GetValue(2, false); } set { SetValue(2, value); } }
		/// <summary>
		/// An unset Quantity reads as 0 instead of failing the unboxing cast.
		/// </summary>
		public int Quantity { get { return (int)(GetValue(3, false) ?? 0); } set { SetValue(3, value); } }
		public OrderEntity Order { get { return (OrderEntity)GetRelatedEntity("Order"); } set { SetRelatedEntityNavigator(value, "Order"); } }

		public override List<IEntityRelation> GetAllRelations() { return new List<IEntityRelation> { EntityRelations.OrderLineOrder }; }
		protected override IEntityFactory2 CreateEntityFactory() { return new EntityFactory<OrderLineEntity>(); }
	}

	/// <summary>Refers to itself: a category's parent is another category.</summary>
	[Serializable]
	public class CategoryEntity : CommonEntityBase
	{
		public CategoryEntity() : base("CategoryEntity")
		{
			// "Children" and "Parent" are the navigator names of CategoryChildren and
			// CategoryParent, so the same entity sits on both ends of the relation.
			AddMemberEntityCollection("Children", new EntityCollection<CategoryEntity>(new EntityFactory<CategoryEntity>()));
		}

		protected CategoryEntity(SerializationInfo info, StreamingContext context) : base(info, context) { }

		public CategoryEntity Parent { get { return (CategoryEntity)GetRelatedEntity("Parent"); } set { SetRelatedEntityNavigator(value, "Parent"); } }
		public EntityCollection<CategoryEntity> Children { get { return (EntityCollection<CategoryEntity>)GetMemberEntityCollection("Children"); } }

		public override List<IEntityRelation> GetAllRelations() { return new List<IEntityRelation> { EntityRelations.CategoryChildren, EntityRelations.CategoryParent }; }
		protected override IEntityFactory2 CreateEntityFactory() { return new EntityFactory<CategoryEntity>(); }
	}
}
