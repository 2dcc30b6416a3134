namespace DynamicDummyObjects.HelperClasses
{
	/// <summary>
	/// Singleton implementation of the FieldInfoProvider.
	/// </summary>
	internal sealed class FieldInfoProviderSingleton
	{
		#region Class Member Declarations
		/// <summary>
		/// Created once on first use of the type; the entity deserialization fixup relies on this
		/// single instance.
		/// </summary>
		private static readonly SD.LLBLGen.Pro.ORMSupportClasses.IFieldInfoProvider _providerInstance = new DynamicDummyObjects.HelperClasses.FieldInfoProviderCore();
		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="FieldInfoProviderSingleton"/> class.
		/// </summary>
		private FieldInfoProviderSingleton() {}

		/// <summary>
		/// Static CTor for setting up singleton instance and the initialization 
		/// of it.
		/// </summary>
		static FieldInfoProviderSingleton() {}

		/// <summary>
		/// Gets the singleton instance of the FieldInfoProviderCore
		/// </summary>
		/// <returns>Instance of the FieldInfoProviderCore</returns>
		public static SD.LLBLGen.Pro.ORMSupportClasses.IFieldInfoProvider GetInstance()
		{
			// Always returns the same shared instance.
			return _providerInstance;
		}
	}
}
