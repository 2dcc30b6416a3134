using System;
using SD.LLBLGen.Pro.ORMSupportClasses;

namespace DynamicDummyObjects.HelperClasses
{
	/// <summary>
	/// Field Creation Class for entity OrderDetailEntity
	/// </summary>
	public class OrderDetailFields
	{
		#region Custom Methods
		/// <summary>Creates and returns a new EntityField2 object of type System.Guid related to the field Id.</summary>
		public static EntityField2 Id
		{
			// Each access creates a new field object, so changes such as aliases on one result do
			// not affect later ones.
			get { return (EntityField2)DynamicDummyObjects.FactoryClasses.EntityFieldFactory.Create(DynamicDummyObjects.OrderDetailFieldIndex.Id);}
		}
		/// <summary>Creates and returns a new EntityField2 object of type int related to the field Quantity.</summary>
		public static EntityField2 Quantity
		{
			get { return (EntityField2)DynamicDummyObjects.FactoryClasses.EntityFieldFactory.Create(DynamicDummyObjects.OrderDetailFieldIndex.Quantity);}
		}
		/// <summary>Creates and returns a new EntityField2 object of type decimal related to the field Price.</summary>
		public static EntityField2 Price
		{
			get { return (EntityField2)DynamicDummyObjects.FactoryClasses.EntityFieldFactory.Create(DynamicDummyObjects.OrderDetailFieldIndex.Price);}
		}
		/// <summary>Creates and returns a new EntityField2 object of type decimal related to the field DiscountPercentage.</summary>
		public static EntityField2 DiscountPercentage
		{
			get { return (EntityField2)DynamicDummyObjects.FactoryClasses.EntityFieldFactory.Create(DynamicDummyObjects.OrderDetailFieldIndex.DiscountPercentage);}
		}
		/// <summary>Creates and returns a new EntityField2 object of type decimal related to the field Subtotal.</summary>
		public static EntityField2 Subtotal
		{
			// Like the other properties here, this builds a fresh field from the field index,
			// which must match the entity's field layout.
			get { return (EntityField2)DynamicDummyObjects.FactoryClasses.EntityFieldFactory.Create(DynamicDummyObjects.OrderDetailFieldIndex.Subtotal);}
		}

		#endregion
	}
}
