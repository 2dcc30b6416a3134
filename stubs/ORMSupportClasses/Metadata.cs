// Stand-in for the ORM runtime, written from this code's callers (not the product's source).
// Metadata providers: FieldInfoProviderBase keeps the FieldInfo of every entity field registered by
// the generated code and builds field sets from it; InheritanceInfoProviderBase answers the
// inheritance questions for the model's entities.
using System;
using System.Collections.Generic;

namespace SD.LLBLGen.Pro.ORMSupportClasses
{
	public partial interface IFieldInfoProvider
	{
		IFieldInfo GetFieldInfo(string elementName, int fieldIndex);
		IFieldInfo GetFieldInfo(string elementName, string elementFieldName);
		IEntityFields2 GetEntityFields(IInheritanceInfoProvider inheritanceInfoProvider, string elementName);
		IEntityFieldCore[] GetEntityFieldsArray(string elementName);
	}

	public abstract partial class FieldInfoProviderBase : IFieldInfoProvider
	{
		// Registered infos per element name, ordered by field index.
		private Dictionary<string, SortedList<int, IFieldInfo>> _registered;
		private Dictionary<string, IFieldInfo[]> _elementFieldInfos;

		protected void InitClass(int amountOfElements)
		{
			_registered = new Dictionary<string, SortedList<int, IFieldInfo>>(amountOfElements);
			_elementFieldInfos = new Dictionary<string, IFieldInfo[]>(amountOfElements);
		}

		protected void AddElementFieldInfo(string elementName, string elementFieldName, Type dataType, bool isPrimaryKey, bool isForeignKey, bool isReadOnly, bool isNullable, int fieldIndex, int maxLength, byte scale, byte precision)
		{
			SortedList<int, IFieldInfo> infos;
			if(!_registered.TryGetValue(elementName, out infos))
			{
				infos = new SortedList<int, IFieldInfo>();
				_registered.Add(elementName, infos);
			}
			infos.Add(fieldIndex, new FieldInfo(elementFieldName, elementName, dataType, isPrimaryKey, isForeignKey, isReadOnly, isNullable, fieldIndex, maxLength, scale, precision));
		}

		/// <summary>Turns the registered infos into one array per element, indexed by field index.</summary>
		protected void ConstructElementFieldStructures(IInheritanceInfoProvider inheritanceInfoProvider)
		{
			foreach(KeyValuePair<string, SortedList<int, IFieldInfo>> pair in _registered)
			{
				IFieldInfo[] infos = new IFieldInfo[pair.Value.Count];
				pair.Value.Values.CopyTo(infos, 0);
				_elementFieldInfos[pair.Key] = infos;
			}
		}

		public IFieldInfo GetFieldInfo(string elementName, int fieldIndex)
		{
			return _elementFieldInfos[elementName][fieldIndex];
		}

		public IFieldInfo GetFieldInfo(string elementName, string elementFieldName)
		{
			foreach(IFieldInfo info in _elementFieldInfos[elementName])
			{
				if(info.Name == elementFieldName)
				{
					return info;
				}
			}
			throw new ArgumentException(string.Format("Field '{0}' is not a field of '{1}'.", elementFieldName, elementName));
		}

		/// <summary>A new field set for the element, or null for an unknown element.</summary>
		public IEntityFields2 GetEntityFields(IInheritanceInfoProvider inheritanceInfoProvider, string elementName)
		{
			IFieldInfo[] infos;
			if(!_elementFieldInfos.TryGetValue(elementName, out infos))
			{
				return null;
			}
			EntityFields2 fields = new EntityFields2(infos.Length, inheritanceInfoProvider, null);
			for(int i = 0; i < infos.Length; i++)
			{
				fields[i] = new EntityField2(infos[i]);
			}
			return fields;
		}

		public IEntityFieldCore[] GetEntityFieldsArray(string elementName)
		{
			IFieldInfo[] infos = _elementFieldInfos[elementName];
			IEntityFieldCore[] fields = new IEntityFieldCore[infos.Length];
			for(int i = 0; i < infos.Length; i++)
			{
				fields[i] = new EntityField2(infos[i]);
			}
			return fields;
		}
	}

	public partial interface IInheritanceInfoProvider
	{
		IEntityFieldCore[] GetEntityFields(string entityName);
		IRelationCollection GetHierarchyRelations(string entityName, string objectAlias);
		IEntityFactoryCore GetEntityFactory(string entityName, object[] fieldValues, Dictionary<string, int> entityFieldStartIndexesPerEntity);
		IPredicateExpression GetEntityTypeFilter(string entityName, string objectAlias, bool negate);
	}

	/// <summary>Inheritance info of a model. The models here have no entity hierarchies, so every
	/// entity is a root: no hierarchy relations, no subtype factories, no type filters.</summary>
	public abstract partial class InheritanceInfoProviderBase : IInheritanceInfoProvider
	{
		/// <summary>Builds the store of hierarchy info; with no hierarchies in the model there is
		/// nothing to store, and GetEntityFields is not asked.</summary>
		protected void BuildHierarchyInfoStore()
		{
		}

		public abstract IEntityFieldCore[] GetEntityFields(string entityName);

		/// <summary>The relations joining the entity to its supertypes: none for a root entity.</summary>
		public virtual IRelationCollection GetHierarchyRelations(string entityName, string objectAlias)
		{
			return new RelationCollection();
		}

		/// <summary>The factory of the subtype the values belong to; null when the entity has no subtypes.</summary>
		public virtual IEntityFactoryCore GetEntityFactory(string entityName, object[] fieldValues, Dictionary<string, int> entityFieldStartIndexesPerEntity)
		{
			return null;
		}

		/// <summary>The filter selecting the entity's own type within its hierarchy; null when it is in none.</summary>
		public virtual IPredicateExpression GetEntityTypeFilter(string entityName, string objectAlias, bool negate)
		{
			return null;
		}
	}
}
