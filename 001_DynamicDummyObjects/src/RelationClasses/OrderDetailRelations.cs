using System.Collections.Generic;
using SD.LLBLGen.Pro.ORMSupportClasses;
using DynamicDummyObjects;
using DynamicDummyObjects.RelationClasses;
using DynamicDummyObjects.FactoryClasses;

namespace DynamicDummyObjects.RelationClasses
{
	/// <summary>
	/// Implements the relations factory for the entity: OrderDetailEntity.
	/// </summary>
	public class OrderDetailRelations
	{
		/// <summary>CTor</summary>
		public OrderDetailRelations()
		{
		}

		/// <summary>Gets all relations supported by the project. Used by helper functions in DataAccessAdapterBase.</summary>
		/// <returns>A list of all relations. </returns>
		public virtual List<IEntityRelation> GetAllRelations()
		{
			// Returns a new empty list on every call, so callers may change it freely.
			return new List<IEntityRelation>();
		}


		#region Class Property Declarations
		/// <summary>Returns the IEntityRelation object for the relation which represents the relation of the subTypeEntityName passed in as subtype. 
		/// Used internally to obtain relationinfo for inheritance.</summary>
		/// <param name="subTypeEntityName">Name of the sub type entity name.</param>
		/// <returns>Always null, as this entity has no subtypes.</returns>
		public virtual IEntityRelation GetSubTypeRelation(string subTypeEntityName)
		{
			// This entity has no subtypes, so every name passed in yields null.
			return null;
		}

		/// <summary> Returns the IEntityRelation object which represents the relation with this entity's supertype.
		/// Used internally to obtain relation info on subtypes.</summary>
		/// <returns>Always null, as this entity has no supertype.</returns>
		public virtual IEntityRelation GetSuperTypeRelation()
		{
			// This entity has no supertype, so callers must handle a null result.
			return null;
		}
		#endregion
	}
}
