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
	public partial class EntityProperty : IEntityFieldCore
	{
		private string _name;
		// A Type does not serialize; its name does.
		[NonSerialized]
		private Type _dataType;
		private string _dataTypeName;
		private object _currentValue;
		private bool _isChanged;

		public EntityProperty(string propertyName) : this(propertyName, typeof(object)) { }

		public EntityProperty(PropertyDescriptor descriptor) : this(descriptor.Name, descriptor.PropertyType) { }

		private EntityProperty(string propertyName, Type dataType)
		{
			_name = propertyName;
			_dataType = dataType;
			_dataTypeName = dataType.AssemblyQualifiedName;
		}

		public string Name { get { return _name; } }
		public string ContainingObjectName { get { return string.Empty; } }
		public string ActualContainingObjectName { get { return string.Empty; } }
		public Type DataType { get { return _dataType ?? (_dataType = Type.GetType(_dataTypeName)); } }
		public bool IsPrimaryKey { get { return false; } }
		public bool IsForeignKey { get { return false; } }
		public bool IsReadOnly { get { return true; } }
		public bool IsNullable { get { return true; } }
		public int FieldIndex { get { return -1; } }
		public int MaxLength { get { return 0; } }
		public byte Scale { get { return 0; } }
		public byte Precision { get { return 0; } }
		public string Alias { get { return _name; } }
		public string ObjectAlias { get { return string.Empty; } }
		public bool ActAsDerivedTableField { get { return false; } }
		public bool IsInMultiTargetEntity { get { return false; } }
		public AggregateFunction AggregateFunctionToApply { get { return AggregateFunction.None; } }

		public object CurrentValue
		{
			get { return _currentValue; }
			set
			{
				_currentValue = value;
				_isChanged = true;
			}
		}

		public object DbValue { get { return null; } }

		public bool IsChanged
		{
			get { return _isChanged; }
			set { _isChanged = value; }
		}

		public bool IsNull
		{
			get { return _currentValue == null; }
			set
			{
				if(value)
				{
					_currentValue = null;
				}
			}
		}

		public void ForcedCurrentValueWrite(object value, object dbValue)
		{
			_currentValue = value;
		}

		public IEntityFieldCore Clone()
		{
			return (IEntityFieldCore)MemberwiseClone();
		}
	}
}
