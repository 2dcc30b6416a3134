namespace DynamicDummyObjects.FactoryClasses
{
	/// <summary>Factory to create new, empty IEntityField2 instances.</summary>
	public class EntityFieldFactory
	{
		/// <summary>CTor, made private to prevent instantiation.</summary>
		private EntityFieldFactory()
		{
		}

		#region Class Property Definitions
		
		/// <summary>Creates a new OrderDetailEntity field using the fieldindex passed in</summary>
		public static SD.LLBLGen.Pro.ORMSupportClasses.IEntityField2 Create(OrderDetailFieldIndex fieldIndex)
		{
			// Each call returns a new field built from the shared field info, so callers can set
			// aliases or values without affecting other fields.
			return new SD.LLBLGen.Pro.ORMSupportClasses.EntityField2(HelperClasses.FieldInfoProviderSingleton.GetInstance().GetFieldInfo("OrderDetailEntity", (int)fieldIndex));
		}

		/// <summary>Creates a new field using the fieldname and objectname passed in</summary>
		public static SD.LLBLGen.Pro.ORMSupportClasses.IEntityField2 Create(string objectName, string fieldName)
		{
			// Lookup is by name, so a misspelled object or field name only shows up at run time.
			return new SD.LLBLGen.Pro.ORMSupportClasses.EntityField2(HelperClasses.FieldInfoProviderSingleton.GetInstance().GetFieldInfo(objectName,fieldName));
		}
		#endregion
	}
}
