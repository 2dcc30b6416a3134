// Stand-in for the ORM runtime, written from this code's callers (not the product's source).
// Relations: the relation interfaces, RelationCollection, and DynamicRelationBase, the base of a
// relation built at run time between derived tables and / or entities.
using System;
using System.Collections;
using System.Collections.ObjectModel;

namespace SD.LLBLGen.Pro.ORMSupportClasses
{
	/// <summary>A relation between two entities.</summary>
	public partial interface IEntityRelation
	{
	}

	public partial interface IRelationCollection : IList
	{
	}

	[Serializable]
	public partial class RelationCollection : Collection<IEntityRelation>, IRelationCollection
	{
		public RelationCollection() { }
	}

	/// <summary>A relation made at run time. Each operand is a DerivedTableDefinition or an entity.</summary>
	public partial interface IDynamicRelation
	{
		JoinHint JoinType { get; }
		object LeftOperand { get; }
		object RightOperand { get; }
		string AliasLeftOperand { get; }
		string AliasRightOperand { get; }
	}

	[Serializable]
	public abstract partial class DynamicRelationBase : IDynamicRelation
	{
		private JoinHint _joinType;
		private object _leftOperand;
		private object _rightOperand;
		private string _aliasLeftOperand;
		private string _aliasRightOperand;

		/// <summary>Sets up the relation; with no right operand it stands for a cross join of the left.</summary>
		protected void InitClass(JoinHint joinType, string aliasLeftOperand, string aliasRightOperand, IPredicate onClause, object leftOperand, object rightOperand)
		{
			_joinType = joinType;
			_aliasLeftOperand = aliasLeftOperand;
			_aliasRightOperand = aliasRightOperand;
			_leftOperand = leftOperand;
			_rightOperand = rightOperand;
		}

		protected abstract IInheritanceInfoProvider GetInheritanceProvider();

		public JoinHint JoinType { get { return _joinType; } }
		public object LeftOperand { get { return _leftOperand; } }
		public object RightOperand { get { return _rightOperand; } }
		public string AliasLeftOperand { get { return _aliasLeftOperand; } }
		public string AliasRightOperand { get { return _aliasRightOperand; } }
	}
}
