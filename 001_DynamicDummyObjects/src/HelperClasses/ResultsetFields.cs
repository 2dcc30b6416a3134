namespace DynamicDummyObjects.HelperClasses
{
	/// <summary>
	/// Resultset fields class specialized for the dependency injection system, which injects the instance.
	/// </summary>
	[System.Serializable]
	public class ResultsetFields : SD.LLBLGen.Pro.ORMSupportClasses.EntityFields2, System.Runtime.Serialization.ISerializable
	{
		/// <summary> CTor</summary>
		/// <param name="amountFields">Amount of fields for the ResultsetFields</param>
		public ResultsetFields(int amountFields) : base(amountFields, DynamicDummyObjects.HelperClasses.InheritanceInfoProviderSingleton.GetInstance(), (System.Collections.Generic.Dictionary<string, int>)null)
		{
		}
		
		/// <summary>Deserialization constructor for the member field infrastructure.</summary>
		/// <param name="info">the info</param>
		/// <param name="context">the context</param>
		protected ResultsetFields(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info.GetInt32("_amountFields"), DynamicDummyObjects.HelperClasses.InheritanceInfoProviderSingleton.GetInstance(), (System.Collections.Generic.Dictionary<string, int>)null)
		{
			// The stored field count sizes the base constructor, so the list read here must hold
			// no more entries than that count.
			System.Collections.ArrayList contentsToRead = (System.Collections.ArrayList)info.GetValue("_fields", typeof(System.Collections.ArrayList));
			for(int i = 0; i < contentsToRead.Count; i++)
			{
				// Fields are restored by position, so their order must match the order written in
				// GetObjectData.
				base[i] = (SD.LLBLGen.Pro.ORMSupportClasses.IEntityField2)contentsToRead[i];
			}
		}

		/// <summary>Gets object data for the member field infrastructure.</summary>
		/// <param name="info">the info</param>
		/// <param name="context">the context</param>
		public virtual void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		{
			// Written first because the deserialization constructor needs the count before the
			// base class can be built.
			info.AddValue("_amountFields", this.Count);
			// Fields are copied into an ArrayList so the whole set serializes as one value under a
			// single key.
			System.Collections.ArrayList fieldArrayList = new System.Collections.ArrayList(this.Count);
			for(int i = 0; i < this.Count; i++)
			{
				fieldArrayList.Add(this[i]);
			}
			// The key names "_amountFields" and "_fields" must stay in step with the
			// deserialization constructor.
			info.AddValue("_fields", fieldArrayList, typeof(System.Collections.ArrayList));
		}
	}
}
