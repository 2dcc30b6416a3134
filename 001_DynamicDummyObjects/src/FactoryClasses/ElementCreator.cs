using System;
using SD.LLBLGen.Pro.ORMSupportClasses;
using DynamicDummyObjects.HelperClasses;
using DynamicDummyObjects.FactoryClasses;
using DynamicDummyObjects.RelationClasses;

namespace DynamicDummyObjects.FactoryClasses
{
	/// <summary>Factory class to produce native LLBLGen Pro objects</summary>
	public class ElementCreator : ElementCreatorBase, IElementCreator2
	{
        #region IElementCreator2, IElementCreatorCore Members

        /// <summary>
        /// Gets the factory.
        /// </summary>
        /// <param name="entityTypeValue">The entity type value.</param>
        public IEntityFactory2 GetFactory(int entityTypeValue) { return (IEntityFactory2)GetFactoryImpl(entityTypeValue); }
        /// <summary>
        /// Both overloads cast the core factory to the adapter interface; an unknown type gives
        /// null.
        /// </summary>
        public IEntityFactory2 GetFactory(Type typeOfEntity) { return (IEntityFactory2)GetFactoryImpl(typeOfEntity); }

		/// <summary>Creates the resultset fields.</summary>
		/// <param name="numberOfFields">The number of fields.</param>
		public IEntityFields2 CreateResultsetFields(int numberOfFields)
		{
			// The resultset fields are tied to the shared inheritance provider.
			return new ResultsetFields(numberOfFields);
		}
			
		/// <summary>
		/// Create a dynamic relation instance
		/// </summary>
		/// <param name="leftOperand">The left operand for the dynamic relation.</param>
		/// <returns>
		/// Dynamic relation object
		/// </returns>
		public override IDynamicRelation CreateDynamicRelation(DerivedTableDefinition leftOperand)
		{
			// The derived table alone forms the left side; the other operands are set later.
			return new DynamicRelation(leftOperand);
		}

		/// <summary>
		/// Create a dynamic relation instance
		/// </summary>
		/// <param name="leftOperand">The left operand for the dynamic relation.</param>
		/// <param name="joinType">Type of the join.</param>
		/// <param name="rightOperand">Right operand for the relation</param>
		/// <param name="onClause">The on clause for the join.</param>
		/// <returns>Dynamic relation object</returns>
		public override IDynamicRelation CreateDynamicRelation(DerivedTableDefinition leftOperand, JoinHint joinType, DerivedTableDefinition rightOperand, IPredicate onClause)
		{
			// All operands are passed through without validation.
			return new DynamicRelation(leftOperand, joinType, rightOperand, onClause);
		}

		/// <summary>
		/// Create a dynamic relation instance
		/// </summary>
		/// <param name="leftOperand">The left operand for the dynamic relation.</param>
		/// <param name="joinType">Type of the join.</param>
		/// <param name="rightOperandEntityName">Name of the entity which is the right operand for the relation</param>
		/// <param name="aliasRightOperand">Alias for right operand</param>
		/// <param name="onClause">The on clause for the join.</param>
		/// <returns>Dynamic relation object</returns>
		public override IDynamicRelation CreateDynamicRelation(DerivedTableDefinition leftOperand, JoinHint joinType, string rightOperandEntityName, string aliasRightOperand, IPredicate onClause)
		{
			// The name is parsed case-sensitively into the entity type enum, so it must match an
			// enum member exactly or parsing throws.
			return new DynamicRelation(leftOperand, joinType, (DynamicDummyObjects.EntityType)Enum.Parse(typeof(DynamicDummyObjects.EntityType), rightOperandEntityName, false), aliasRightOperand, onClause);
		}

		/// <summary>
		/// Create a dynamic relation instance
		/// </summary>
		/// <param name="leftOperandEntityName">Name of the entity which is the left operand for the relation</param>
		/// <param name="joinType">Type of the join.</param>
		/// <param name="rightOperandEntityName">Name of the entity which is the right operand for the relation</param>
		/// <param name="aliasLeftOperand">Alias for left operand</param>
		/// <param name="aliasRightOperand">Alias for right operand</param>
		/// <param name="onClause">The on clause for the join.</param>
		/// <returns>Dynamic relation object</returns>
		public override IDynamicRelation CreateDynamicRelation(string leftOperandEntityName, JoinHint joinType, string rightOperandEntityName, string aliasLeftOperand, string aliasRightOperand, IPredicate onClause)
		{
			// Both names must be exact, case-sensitive enum members; either failing to parse
			// throws before the relation is built.
			return new DynamicRelation((DynamicDummyObjects.EntityType)Enum.Parse(typeof(DynamicDummyObjects.EntityType), leftOperandEntityName, false), joinType, (DynamicDummyObjects.EntityType)Enum.Parse(typeof(DynamicDummyObjects.EntityType), rightOperandEntityName, false), aliasLeftOperand, aliasRightOperand, onClause);
		}

		/// <summary>
		/// Obtains the inheritance info provider instance.
		/// </summary>
		/// <returns>Inheritance info provider which the runtime core has to use.</returns>
		public override IInheritanceInfoProvider ObtainInheritanceInfoProviderInstance()
		{
			// Returns the same shared provider the entities use, so runtime and entities agree on
			// hierarchy data.
			return DynamicDummyObjects.HelperClasses.InheritanceInfoProviderSingleton.GetInstance();
		}
				
		#endregion

		/// <summary>
		/// Gets the actual factory to produce the requested factory object
		/// </summary>
		/// <param name="entityTypeValue">The entity type value.</param>
		/// <returns>Factory to produce requested factory wrapped in the requested interface</returns>
		protected override IEntityFactoryCore GetFactoryImpl(int entityTypeValue)
		{
			// Unknown values throw inside the lookup instead of returning null.
			return DynamicDummyObjects.FactoryClasses.EntityFactoryFactory.GetFactory((DynamicDummyObjects.EntityType)entityTypeValue);
		}

		/// <summary>
		/// Gets the actual factory to produce the requested factory object
		/// </summary>
		/// <param name="typeOfEntity">Type of entity to get the factory of</param>
		/// <returns>Factory to produce requested factory wrapped in the requested interface</returns>
		protected override IEntityFactoryCore GetFactoryImpl(Type typeOfEntity)
		{
			// Returns null when the type is not registered.
			return DynamicDummyObjects.FactoryClasses.EntityFactoryFactory.GetFactory(typeOfEntity);
		}
    }
}
