// Stand-in for the ORM runtime, written from this code's callers (not the product's source).
// Entity core members shared by both templates: the instance's ObjectID, the field set through
// IEntityCore, field access by index and name, primary key fields and relations.
using System;
using System.Collections.Generic;

namespace SD.LLBLGen.Pro.ORMSupportClasses
{
	public partial interface IEntityCore
	{
		/// <summary>Unique per instance from its creation; kept by a serialization round trip.</summary>
		Guid ObjectID { get; }
		/// <summary>The live field objects, in field index order.</summary>
		IEntityFieldsCore Fields { get; }
		List<IEntityFieldCore> PrimaryKeyFields { get; }
		/// <summary>Every relation starting at this entity.</summary>
		List<IEntityRelation> GetAllRelations();
		object GetCurrentFieldValue(int fieldIndex);
		/// <summary>Sets the field of that name as a property setter would; false when the value is unchanged.</summary>
		bool SetNewFieldValue(string fieldName, object value);
		/// <summary>The field of that name; null when there is none.</summary>
		IEntityFieldCore GetFieldByName(string fieldName);
	}

	public abstract partial class EntityBase2
	{
		private Guid _objectID = Guid.NewGuid();

		public Guid ObjectID { get { return _objectID; } }

		IEntityFieldsCore IEntityCore.Fields { get { return _fields; } }

		public object GetCurrentFieldValue(int fieldIndex)
		{
			return _fields[fieldIndex].CurrentValue;
		}

		public bool SetNewFieldValue(string fieldName, object value)
		{
			IEntityField2 field = _fields[fieldName];
			if(field == null)
			{
				throw new ArgumentException(string.Format("Field '{0}' is not a field of '{1}'.", fieldName, LLBLGenProEntityName));
			}
			return SetValue(field.FieldIndex, value);
		}

		public IEntityFieldCore GetFieldByName(string fieldName)
		{
			return _fields[fieldName];
		}
	}
}
