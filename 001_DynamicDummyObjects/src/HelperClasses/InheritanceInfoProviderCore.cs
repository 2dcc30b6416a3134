using System.ComponentModel;
using SD.LLBLGen.Pro.ORMSupportClasses;

namespace DynamicDummyObjects.HelperClasses
{
	/// <summary>
	/// Inheritance information provider for the hierarchies in the actively mapped project (DynamicDummyObjects).
	/// </summary>
	internal class InheritanceInfoProviderCore : InheritanceInfoProviderBase
	{
		/// <summary>
		/// CTor
		/// </summary>
		internal InheritanceInfoProviderCore() : base()
		{
			// The hierarchy store must be built before any lookup, so it runs in the constructor
			// instead of lazily.
			Init();
		}
			
		/// <summary>
		/// Initializes this instance
		/// </summary>
		private void Init()
		{
			// Building the store asks for entity fields through GetEntityFields, so the fields
			// factory must be usable at this point.
			base.BuildHierarchyInfoStore();
		}

		/// <summary>
		/// Gets the entity fields of the entity with the name specified
		/// </summary>
		/// <param name="entityName">Name of the entity.</param>
		/// <returns>the entity fields collection with the fields of the passed in entity</returns>
		public override IEntityFieldCore[] GetEntityFields(string entityName)
		{
			// The entity name passed in is handed on unchanged; the fields factory decides what an
			// unknown name yields.
			return DynamicDummyObjects.FactoryClasses.EntityFieldsFactory.CreateFields(entityName);
		}
	}
}
