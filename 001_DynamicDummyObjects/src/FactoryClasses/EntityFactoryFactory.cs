using System;
using System.Collections.Generic;
using SD.LLBLGen.Pro.ORMSupportClasses;

#pragma warning disable 1591

namespace DynamicDummyObjects.FactoryClasses
{
	/// <summary>Factory class to produce instances of IEntityFactory given a type of an entity </summary>
	[Serializable()]
	public static class EntityFactoryFactory
	{
		/// <summary>
		/// Filled once by the static constructor and only read afterwards, so concurrent reads need
		/// no locking.
		/// </summary>
		private static Dictionary<Type, IEntityFactory2> _factoryPerType;
	
		/// <summary>static CTor</summary>
		static EntityFactoryFactory()
		{
			_factoryPerType = new Dictionary<Type, IEntityFactory2>();
			// Every enum value must have a case in the general factory, because a null dummy would
			// throw here and make the type unusable.
			Array values = Enum.GetValues(typeof(DynamicDummyObjects.EntityType));
			foreach(int value in values)
			{
				IEntity2 dummy = GeneralEntityFactory.Create((DynamicDummyObjects.EntityType)value);
				// Keyed by the runtime type of a sample entity; two values producing the same type
				// would throw on Add.
				_factoryPerType.Add(dummy.GetType(), dummy.GetEntityFactory());		
			}
		}

		/// <summary>
		/// Gets the factory.
		/// </summary>
		/// <param name="typeOfEntity">The type of entity.</param>
		/// <returns>entity factory for the type of entity specified.</returns>
		public static IEntityFactory2 GetFactory(Type typeOfEntity)
		{
			IEntityFactory2 factoryToReturn = null;
			// An unknown type yields null instead of an exception.
			_factoryPerType.TryGetValue(typeOfEntity, out factoryToReturn);
			return factoryToReturn;
		}

		/// <summary>
		/// Gets the factory.
		/// </summary>
		/// <param name="typeOfEntity">Type of entity.</param>
		/// <returns>entity factory for the type of entity specified.</returns>
		public static IEntityFactory2 GetFactory(DynamicDummyObjects.EntityType typeOfEntity)
		{
			// Creates a throwaway entity only to get its type; an unknown value gives null and
			// then throws on GetType.
			return EntityFactoryFactory.GetFactory(GeneralEntityFactory.Create(typeOfEntity).GetType());
		}
	}
}
