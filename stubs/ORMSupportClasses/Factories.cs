// Stand-in for the ORM runtime, written from this code's callers (not the product's source).
// Factories: the entity factory interfaces, the adapter-template factory base EntityFactoryCore2,
// and EntityFactoryCache2, which hands out one shared factory instance per factory type.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace SD.LLBLGen.Pro.ORMSupportClasses
{
	public partial interface IEntityFactoryCore
	{
		string ForEntityName { get; }
		IEntityCore Create();
	}

	public partial interface IEntityFactory2 : IEntityFactoryCore
	{
		new IEntity2 Create();
		IEntity2 Create(IEntityFields2 fields);
		IEntityFields2 CreateFields();
		IEntityCollection2 CreateEntityCollection();
		IEntity2 CreateEntityFromEntityTypeValue(int entityTypeValue);
		IRelationCollection CreateHierarchyRelations(string objectAlias);
		IEntityFactory2 GetEntityFactory(object[] fieldValues, Dictionary<string, int> entityFieldStartIndexesPerEntity);
		IPredicateExpression GetEntityTypeFilter(bool negate, string objectAlias);
	}

	/// <summary>Base of the generated adapter-template factories.</summary>
	[Serializable]
	public abstract partial class EntityFactoryCore2 : IEntityFactory2
	{
		public abstract string ForEntityName { get; }
		public abstract IEntityFields2 CreateFields();
		public abstract IEntity2 CreateEntityFromEntityTypeValue(int entityTypeValue);
		public abstract IRelationCollection CreateHierarchyRelations(string objectAlias);
		public abstract IEntityFactory2 GetEntityFactory(object[] fieldValues, Dictionary<string, int> entityFieldStartIndexesPerEntity);
		public abstract IPredicateExpression GetEntityTypeFilter(bool negate, string objectAlias);

		/// <summary>The entity of this factory; a factory made for one entity type supplies it.</summary>
		public virtual IEntity2 Create()
		{
			throw new NotSupportedException("The factory for " + ForEntityName + " does not create entities itself.");
		}

		/// <summary>A new entity that takes the fields passed in.</summary>
		public virtual IEntity2 Create(IEntityFields2 fields)
		{
			EntityBase2 entity = (EntityBase2)Create();
			entity.Fields = fields;
			return entity;
		}

		/// <summary>A collection for the entities of this factory; a factory made for one entity type supplies it.</summary>
		public virtual IEntityCollection2 CreateEntityCollection()
		{
			throw new NotSupportedException("The factory for " + ForEntityName + " does not create collections itself.");
		}

		IEntityCore IEntityFactoryCore.Create()
		{
			return Create();
		}
	}

	/// <summary>One factory instance per factory type, created on first request and shared after.</summary>
	public static partial class EntityFactoryCache2
	{
		private static readonly ConcurrentDictionary<Type, IEntityFactory2> _factories = new ConcurrentDictionary<Type, IEntityFactory2>();

		public static IEntityFactory2 GetEntityFactory(Type factoryType)
		{
			return _factories.GetOrAdd(factoryType, t => (IEntityFactory2)Activator.CreateInstance(t));
		}
	}
}
