// Stand-in for the ORM runtime, written from this code's callers (not the product's source).
// Query elements: predicates, join hints, derived tables, the element creator interfaces and base,
// and the adapter, context and function mapping types that queries are handed.
// (Predicates themselves: Predicates.cs; their evaluation: PredicateEvaluation.cs.)
using System;
using System.Collections.ObjectModel;

namespace SD.LLBLGen.Pro.ORMSupportClasses
{
	public partial interface IPredicate
	{
	}

	public partial interface IPredicateExpression : IPredicate
	{
	}

	/// <summary>The fields a query groups its rows by.</summary>
	public partial interface IGroupByCollection
	{
	}

	public partial class GroupByCollection : Collection<IEntityFieldCore>, IGroupByCollection
	{
	}

	public enum JoinHint { None, Inner, Left, Right, Cross }

	/// <summary>A query used as a table in another query, under an alias.</summary>
	[Serializable]
	public partial class DerivedTableDefinition
	{
		private IEntityFields2 _resultsetFields;
		private string _alias;

		public DerivedTableDefinition(IEntityFields2 resultsetFields, string alias)
		{
			_resultsetFields = resultsetFields;
			_alias = alias;
		}

		public string Alias { get { return _alias; } }
	}

	/// <summary>Creates the query elements of a model.</summary>
	public partial interface IElementCreatorCore
	{
		IDynamicRelation CreateDynamicRelation(DerivedTableDefinition leftOperand);
		IDynamicRelation CreateDynamicRelation(DerivedTableDefinition leftOperand, JoinHint joinType, DerivedTableDefinition rightOperand, IPredicate onClause);
		IDynamicRelation CreateDynamicRelation(DerivedTableDefinition leftOperand, JoinHint joinType, string rightOperandEntityName, string aliasRightOperand, IPredicate onClause);
		IDynamicRelation CreateDynamicRelation(string leftOperandEntityName, JoinHint joinType, string rightOperandEntityName, string aliasLeftOperand, string aliasRightOperand, IPredicate onClause);
		IInheritanceInfoProvider ObtainInheritanceInfoProviderInstance();
	}

	public partial interface IElementCreator2 : IElementCreatorCore
	{
		IEntityFactory2 GetFactory(int entityTypeValue);
		IEntityFactory2 GetFactory(Type typeOfEntity);
	}

	/// <summary>Base of the generated element creators; the model supplies the factories.</summary>
	public abstract partial class ElementCreatorBase : IElementCreatorCore
	{
		public abstract IDynamicRelation CreateDynamicRelation(DerivedTableDefinition leftOperand);
		public abstract IDynamicRelation CreateDynamicRelation(DerivedTableDefinition leftOperand, JoinHint joinType, DerivedTableDefinition rightOperand, IPredicate onClause);
		public abstract IDynamicRelation CreateDynamicRelation(DerivedTableDefinition leftOperand, JoinHint joinType, string rightOperandEntityName, string aliasRightOperand, IPredicate onClause);
		public abstract IDynamicRelation CreateDynamicRelation(string leftOperandEntityName, JoinHint joinType, string rightOperandEntityName, string aliasLeftOperand, string aliasRightOperand, IPredicate onClause);
		public abstract IInheritanceInfoProvider ObtainInheritanceInfoProviderInstance();
		protected abstract IEntityFactoryCore GetFactoryImpl(int entityTypeValue);
		protected abstract IEntityFactoryCore GetFactoryImpl(Type typeOfEntity);
	}

	/// <summary>The adapter queries run through; its entities are those of the in-memory store
	/// (Adapter.cs, read by DataSource2 in LinqAdapter.cs).</summary>
	public partial interface IDataAccessAdapter
	{
	}

	/// <summary>Mappings of .NET methods to database functions for LINQ queries; LINQ over the
	/// in-memory entities runs the methods themselves and needs none.</summary>
	public partial class FunctionMappingStore
	{
	}

	/// <summary>A uniquing context for fetched entities.</summary>
	public partial class Context
	{
	}
}
