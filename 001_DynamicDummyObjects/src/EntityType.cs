namespace DynamicDummyObjects
{ 
	/// <summary>Enum definition for the entities defined in this model</summary>
	public enum EntityType
	{
        /// <summary>
        /// Values must match the cases in the factory and LINQ switches.
        /// </summary>
        OrderDetailEntity = 0, 
	}

}
