/*
 * Registers the field metadata for the one entity, OrderDetailEntity, with the base provider when
 * the singleton builds it. Init sets the class up first, then adds each field's info, then builds
 * the entity field structures with the inheritance provider.
 */
#pragma warning disable 1591

namespace DynamicDummyObjects.HelperClasses
{
	/// <summary>Field Info Provider core class implementation. Contained in a singleton.</summary>
	internal class FieldInfoProviderCore : SD.LLBLGen.Pro.ORMSupportClasses.FieldInfoProviderBase
	{
		#region Class Construction

		/// <summary> CTor</summary>
		internal FieldInfoProviderCore()
		{
			Init();
		}

		/// <summary> Inits this object</summary>
		private void Init()
		{
			this.InitClass(1);
			InitOrderDetailEntityInfos();

			// Runs last, after every field of OrderDetailEntity is added above.
			ConstructElementFieldStructures(InheritanceInfoProviderSingleton.GetInstance());
		}
		#endregion
					
		#region Init EntityInfo objects
		
		/// <summary>Inits OrderDetailEntity's FieldInfo objects</summary>
		private void InitOrderDetailEntityInfos()
		{
			// Each field's index is its OrderDetailFieldIndex value cast to int, 0 through 4.
			// EntityFieldFactory.Create(OrderDetailFieldIndex) looks fields up by that same int,
			// so the two must stay in step.
			base.AddElementFieldInfo("OrderDetailEntity", "Id", typeof(System.Guid), true, false, false, false,  (int)OrderDetailFieldIndex.Id, 0, 0, 0);
			base.AddElementFieldInfo("OrderDetailEntity", "Quantity", typeof(System.Int32), false, false, false, false,  (int)OrderDetailFieldIndex.Quantity, 0, 0, 10);
			base.AddElementFieldInfo("OrderDetailEntity", "Price", typeof(System.Decimal), false, false, false, false,  (int)OrderDetailFieldIndex.Price, 0, 4, 19);
			base.AddElementFieldInfo("OrderDetailEntity", "DiscountPercentage", typeof(System.Decimal), false, false, false, false,  (int)OrderDetailFieldIndex.DiscountPercentage, 0, 4, 19);
			base.AddElementFieldInfo("OrderDetailEntity", "Subtotal", typeof(System.Decimal), false, false, false, false,  (int)OrderDetailFieldIndex.Subtotal, 0, 4, 19);}

		#endregion
	}
}
