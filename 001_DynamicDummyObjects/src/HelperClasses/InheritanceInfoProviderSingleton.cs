using SD.LLBLGen.Pro.ORMSupportClasses;

namespace DynamicDummyObjects.HelperClasses
{
	/// <summary>
	/// Singleton implementation of the InheritanceInfoProvider.
	/// </summary>
	public sealed class InheritanceInfoProviderSingleton
	{
		#region Class Member Declarations
		/// <summary>
		/// Built once when the type is first used; constructing the core also builds the hierarchy
		/// store, so every caller shares one prepared provider.
		/// </summary>
		private static readonly IInheritanceInfoProvider _providerInstance = new DynamicDummyObjects.HelperClasses.InheritanceInfoProviderCore();
		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="InheritanceInfoProviderSingleton"/> class.
		/// </summary>
		private InheritanceInfoProviderSingleton() {}

		/// <summary>
		/// Static CTor for setting up singleton instance and the initialization 
		/// of it.
		/// </summary>
		static InheritanceInfoProviderSingleton() {}

		/// <summary>
		/// Gets the singleton instance of the InheritanceInfoProviderCore
		/// </summary>
		/// <returns>Instance of the InheritanceInfoProviderCore</returns>
		public static IInheritanceInfoProvider GetInstance()
		{
			// Always returns the same instance, so anything cached on it is shared across all
			// entities and factories.
			return _providerInstance;
		}
	}
}
