namespace DynamicDummyObjects.RelationClasses
{
	/// <summary>Represents a dynamically created relation.</summary>
	[System.Serializable]
	public class DynamicRelation : SD.LLBLGen.Pro.ORMSupportClasses.DynamicRelationBase
	{
		/// <summary>CTor which accepts just one operand, resulting in a CROSS-JOIN, not an INNER join.</summary>
		/// <param name="leftOperand">The left operand.</param>
		public DynamicRelation(SD.LLBLGen.Pro.ORMSupportClasses.DerivedTableDefinition leftOperand)
		{
			// With no right operand and no on clause there is nothing to join on, which is why
			// this form yields a cross join; aliases stay empty.
			this.InitClass(SD.LLBLGen.Pro.ORMSupportClasses.JoinHint.None, string.Empty, string.Empty, null, leftOperand, null);
		}
		/// <summary>CTor which creates a DynamicRelation with join type constant, two derived table definition objects and an on clause.</summary>
		/// <param name="leftOperand">Left operand, derived table definition object</param>
		/// <param name="joinType">Jointype to apply on the two operands.</param>
		/// <param name="rightOperand">Right operand, derived table definition object</param>
		/// <param name="onClause">The on clause to link the two operands</param>
		public DynamicRelation(SD.LLBLGen.Pro.ORMSupportClasses.DerivedTableDefinition leftOperand, SD.LLBLGen.Pro.ORMSupportClasses.JoinHint joinType, SD.LLBLGen.Pro.ORMSupportClasses.DerivedTableDefinition rightOperand, SD.LLBLGen.Pro.ORMSupportClasses.IPredicate onClause)
		{
			// Both operands are derived tables, so neither needs an entity alias; any alias lives
			// inside the derived table definitions.
			this.InitClass(joinType, string.Empty, string.Empty, onClause, leftOperand, rightOperand);
		}
		/// <summary>CTor which creates a DynamicRelation with join type constant, the right entity to join and an on clause. </summary>
		/// <param name="leftOperand">Left operand, derived table definition object</param>
		/// <param name="joinType">Jointype to apply on the two operands.</param>
		/// <param name="rightOperand">Right operand, a constant which is of type EntityType and represents the entity to join. A mapping is made to the entity which is targetted by this entitytype constant.</param>
		/// <param name="aliasRightOperand">Alias to use for the right operand</param>
		/// <param name="onClause">The on clause to link the two operands</param>
		public DynamicRelation(SD.LLBLGen.Pro.ORMSupportClasses.DerivedTableDefinition leftOperand, SD.LLBLGen.Pro.ORMSupportClasses.JoinHint joinType, EntityType rightOperand, string aliasRightOperand, SD.LLBLGen.Pro.ORMSupportClasses.IPredicate onClause)
		{
			// The right entity is created from its EntityType constant through
			// GeneralEntityFactory, and only it takes an alias, since the left derived table
			// carries its own.
			this.InitClass(joinType, string.Empty, aliasRightOperand, onClause, leftOperand, FactoryClasses.GeneralEntityFactory.Create(rightOperand));
		}

		/// <summary>CTor which creates a DynamicRelation with join type constant, two entities to join and an on clause. </summary>
		/// <param name="leftOperand">Left operand, a constant which represents an entitytype value which maps to a EntityType value. Which is the startpoint for the relation</param>
		/// <param name="joinType">Jointype to apply on the two operands.</param>
		/// <param name="rightOperand">Right operand, a constant which is of type EntityType and represents the entity to join. A mapping is made to the entity which is targetted by this entitytype constant.</param>
		/// <param name="aliasLeftOperand">Alias to use for the left operand</param>
		/// <param name="aliasRightOperand">Alias to use for the right operand</param>
		/// <param name="onClause">The on clause to link the two operands</param>
		public DynamicRelation(EntityType leftOperand, SD.LLBLGen.Pro.ORMSupportClasses.JoinHint joinType, EntityType rightOperand, string aliasLeftOperand, string aliasRightOperand, SD.LLBLGen.Pro.ORMSupportClasses.IPredicate onClause)
		{
			// Both entities are built from EntityType constants, and each alias is passed so the
			// on clause can tell the two sides apart, for example when an entity is joined to
			// itself.
			this.InitClass(joinType, aliasLeftOperand, aliasRightOperand, onClause, FactoryClasses.GeneralEntityFactory.Create(leftOperand), FactoryClasses.GeneralEntityFactory.Create(rightOperand));
		}

		/// <summary>
		/// Returns an implementation of an InheritanceInfoProvider object
		/// </summary>
		/// <returns>the concrete inheritanceinfoprovider to use</returns>
		protected override SD.LLBLGen.Pro.ORMSupportClasses.IInheritanceInfoProvider GetInheritanceProvider()
		{
			// Returns this model's inheritance provider so the base class resolves entity
			// hierarchies against the same metadata as the field factories.
			return HelperClasses.InheritanceInfoProviderSingleton.GetInstance();
		}
	}
}
