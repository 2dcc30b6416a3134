// Stand-in for the ORM runtime, written from this code's callers (not the product's source).
// Entity relations: EntityRelation pairs the primary key fields of one entity with the foreign key
// fields of another and names the navigator property (MappedFieldName) on the start entity;
// ObjectGraphUtils lists every entity reachable from one entity through its related entities.
using System;
using System.Collections.Generic;

namespace SD.LLBLGen.Pro.ORMSupportClasses
{
	public enum RelationType { OneToOne, OneToMany, ManyToOne, ManyToMany }

	public partial interface IEntityRelation
	{
		/// <summary>The navigator property on the start entity; empty for a hidden relation.</summary>
		string MappedFieldName { get; }
		RelationType TypeOfRelation { get; }
		bool StartEntityIsPkSide { get; }
		List<IEntityFieldCore> GetAllFKEntityFieldCoreObjects();
		List<IEntityFieldCore> GetAllPKEntityFieldCoreObjects();
		IEntityFieldCore GetFKEntityFieldCore(int index);
		IEntityFieldCore GetPKEntityFieldCore(int index);
		IInheritanceInfo InheritanceInfoFkSideEntity { get; }
		string AliasStartEntity { get; }
		string AliasEndEntity { get; }
		string AliasPKSide { get; }
		string AliasFKSide { get; }
		int AmountFields { get; }
		bool CustomFilterReplacesOnClause { get; }
		bool IsHierarchyRelation { get; }
		bool IsWeak { get; }
		JoinHint HintForJoins { get; }
	}

	/// <summary>A relation as a join between two operands.</summary>
	public partial interface IRelation
	{
		string AliasLeftOperand { get; }
		string AliasRightOperand { get; }
		JoinHint JoinType { get; }
		bool StartElementIsPkSide { get; }
	}

	[Serializable]
	public partial class EntityRelation : IEntityRelation, IRelation
	{
		private RelationType _typeOfRelation;
		private string _mappedFieldName;
		private bool _startEntityIsPkSide;
		private List<IEntityFieldCore> _pkFields = new List<IEntityFieldCore>();
		private List<IEntityFieldCore> _fkFields = new List<IEntityFieldCore>();
		private IInheritanceInfo _inheritanceInfoFkSideEntity = new InheritanceInfo(null);

		/// <summary>A relation seen from its start entity, whose navigator is mappedFieldName.</summary>
		public EntityRelation(RelationType typeOfRelation, string mappedFieldName, bool startEntityIsPkSide)
		{
			_typeOfRelation = typeOfRelation;
			_mappedFieldName = mappedFieldName;
			_startEntityIsPkSide = startEntityIsPkSide;
		}

		/// <summary>Adds a primary key field and the foreign key field that refers to it.</summary>
		public void AddEntityFieldPair(IEntityFieldCore primaryKeyField, IEntityFieldCore foreignKeyField)
		{
			_pkFields.Add(primaryKeyField);
			_fkFields.Add(foreignKeyField);
		}

		public string MappedFieldName { get { return _mappedFieldName; } }
		public RelationType TypeOfRelation { get { return _typeOfRelation; } }
		public bool StartEntityIsPkSide { get { return _startEntityIsPkSide; } }
		public List<IEntityFieldCore> GetAllFKEntityFieldCoreObjects() { return new List<IEntityFieldCore>(_fkFields); }
		public List<IEntityFieldCore> GetAllPKEntityFieldCoreObjects() { return new List<IEntityFieldCore>(_pkFields); }
		public IEntityFieldCore GetFKEntityFieldCore(int index) { return _fkFields[index]; }
		public IEntityFieldCore GetPKEntityFieldCore(int index) { return _pkFields[index]; }

		/// <summary>Inheritance info of the FK side entity; a root entity has no supertype.</summary>
		public IInheritanceInfo InheritanceInfoFkSideEntity
		{
			get { return _inheritanceInfoFkSideEntity; }
			set { _inheritanceInfoFkSideEntity = value; }
		}

		// The relations here are used without aliases.
		public string AliasStartEntity { get { return string.Empty; } }
		public string AliasEndEntity { get { return string.Empty; } }
		public string AliasPKSide { get { return _startEntityIsPkSide ? AliasStartEntity : AliasEndEntity; } }
		public string AliasFKSide { get { return _startEntityIsPkSide ? AliasEndEntity : AliasStartEntity; } }
		public int AmountFields { get { return _pkFields.Count; } }
		public bool CustomFilterReplacesOnClause { get { return false; } }
		public bool IsHierarchyRelation { get { return false; } }
		public bool IsWeak { get { return false; } }
		public JoinHint HintForJoins { get { return JoinHint.None; } }

		string IRelation.AliasLeftOperand { get { return AliasStartEntity; } }
		string IRelation.AliasRightOperand { get { return AliasEndEntity; } }
		JoinHint IRelation.JoinType { get { return HintForJoins; } }
		bool IRelation.StartElementIsPkSide { get { return _startEntityIsPkSide; } }

		/// <summary>Whether other joins the same fields from the other end.</summary>
		internal bool IsOppositeOf(IEntityRelation other)
		{
			return other.StartEntityIsPkSide != _startEntityIsPkSide
				&& SameFields(_pkFields, other.GetAllPKEntityFieldCoreObjects())
				&& SameFields(_fkFields, other.GetAllFKEntityFieldCoreObjects());
		}

		private static bool SameFields(List<IEntityFieldCore> left, List<IEntityFieldCore> right)
		{
			if(left.Count != right.Count)
			{
				return false;
			}
			for(int i = 0; i < left.Count; i++)
			{
				if(left[i].Name != right[i].Name || left[i].ContainingObjectName != right[i].ContainingObjectName)
				{
					return false;
				}
			}
			return true;
		}
	}

	/// <summary>Lists the entities of an object graph.</summary>
	public partial class ObjectGraphUtils
	{
		/// <summary>The entity and every entity reachable from it through related entities and member
		/// collections, each once, entities depended on before the entities depending on them.</summary>
		public List<IEntity2> ProduceTopologyOrderedList(IEntity2 entity)
		{
			List<IEntity2> toReturn = new List<IEntity2>();
			Visit(entity, new HashSet<IEntity2>(ReferenceEqualityComparer.Instance), toReturn);
			return toReturn;
		}

		/// <summary>As for the adapter template, walking the related data of the entities.</summary>
		public List<IEntity> ProduceTopologyOrderedList(IEntity entity)
		{
			List<IEntity> toReturn = new List<IEntity>();
			Visit(entity, new HashSet<IEntity>(ReferenceEqualityComparer.Instance), toReturn);
			return toReturn;
		}

		private static void Visit(IEntity2 entity, HashSet<IEntity2> visited, List<IEntity2> ordered)
		{
			if(!visited.Add(entity))
			{
				return;
			}
			EntityBase2 entityBase = (EntityBase2)entity;
			foreach(IEntity2 dependedOn in entityBase.GetDependingRelatedEntities())
			{
				Visit(dependedOn, visited, ordered);
			}
			ordered.Add(entity);
			foreach(IEntity2 dependent in entityBase.GetDependentRelatedEntities())
			{
				Visit(dependent, visited, ordered);
			}
			foreach(IEntityCollection2 collection in entityBase.GetMemberEntityCollections())
			{
				foreach(IEntity2 member in collection)
				{
					Visit(member, visited, ordered);
				}
			}
		}

		private static void Visit(IEntity entity, HashSet<IEntity> visited, List<IEntity> ordered)
		{
			if(!visited.Add(entity))
			{
				return;
			}
			Dictionary<string, object> relatedData = ((EntityBase)entity).GetRelatedData();
			List<object> after = new List<object>();
			foreach(IEntityRelation relation in entity.GetAllRelations())
			{
				object related;
				if(!relatedData.TryGetValue(relation.MappedFieldName ?? string.Empty, out related) || related == null)
				{
					continue;
				}
				if(related is IEntity && !relation.StartEntityIsPkSide)
				{
					Visit((IEntity)related, visited, ordered);
				}
				else
				{
					after.Add(related);
				}
			}
			ordered.Add(entity);
			foreach(object related in after)
			{
				if(related is IEntity)
				{
					Visit((IEntity)related, visited, ordered);
				}
				else
				{
					foreach(IEntity member in (IEntityCollectionCore)related)
					{
						Visit(member, visited, ordered);
					}
				}
			}
		}
	}
}
