// Stand-in for the ORM runtime, written from this code's callers (not the product's source).
// Metadata: IInheritanceInfo (the supertype of an entity in a hierarchy) and EntityProperty, a
// non-persistent "field" standing for a named property of an entity (ObjectID, calculated
// properties), so it can be projected like a field.
using System;
using System.ComponentModel;

namespace SD.LLBLGen.Pro.ORMSupportClasses
{
	public partial interface IInheritanceInfo
	{
		/// <summary>Name of the supertype entity; null for an entity at the root.</summary>
		string SuperTypeEntityName { get; }
	}

	[Serializable]
	public partial class InheritanceInfo : IInheritanceInfo
	{
		private string _superTypeEntityName;

		public InheritanceInfo(string superTypeEntityName)
		{
			_superTypeEntityName = superTypeEntityName;
		}

		public string SuperTypeEntityName { get { return _superTypeEntityName; } }
	}

	/// <summary>A named property of an entity used as a field. It is in no entity's field set: its
	/// FieldIndex is -1 and its value is what it was last given.</summary>
	[Serializable]
	public partial class EntityProperty : EntityFieldBase
	{
		public EntityProperty(string propertyName) : this(propertyName, typeof(object)) { }

		public EntityProperty(PropertyDescriptor descriptor) : this(descriptor.Name, descriptor.PropertyType) { }

		// Read-only, nullable, of no entity and at no index.
		private EntityProperty(string propertyName, Type dataType)
			: base(new FieldInfo(propertyName, string.Empty, dataType, false, false, true, true, -1, 0, 0, 0))
		{
		}

		/// <summary>Whether the value is null; setting it true clears the value.</summary>
		public override bool IsNull
		{
			get { return CurrentValue == null; }
			set
			{
				if(value)
				{
					ForcedCurrentValueWrite(null, null);
				}
			}
		}

		/// <summary>Writes the value alone: a property holds no database value, so DbValue stays null.</summary>
		public override void ForcedCurrentValueWrite(object value, object dbValue)
		{
			base.ForcedCurrentValueWrite(value, null);
		}
	}
}
