// Stand-in for the ORM runtime, written from this code's callers (not the product's source).
// Fields: one EntityField2 per entity field holding its current and database (original) value with
// the IsChanged / IsNull flags (in EntityFieldBase, shared with the self-servicing EntityField and
// EntityProperty), the EntityFields2 set of them, and the FieldInfo metadata they share.
using System;
using System.Collections.Generic;

namespace SD.LLBLGen.Pro.ORMSupportClasses
{
	/// <summary>Metadata of one entity field.</summary>
	public partial interface IFieldInfo
	{
		string Name { get; }
		string ContainingObjectName { get; }
		Type DataType { get; }
		bool IsPrimaryKey { get; }
		bool IsForeignKey { get; }
		bool IsReadOnly { get; }
		bool IsNullable { get; }
		int FieldIndex { get; }
		int MaxLength { get; }
		byte Scale { get; }
		byte Precision { get; }
	}

	[Serializable]
	public partial class FieldInfo : IFieldInfo
	{
		// A Type does not serialize; its name does, and is read back on first use.
		[NonSerialized]
		private Type _dataType;
		private string _dataTypeName;

		public FieldInfo(string fieldName, string containingObjectName, Type dataType, bool isPrimaryKey, bool isForeignKey, bool isReadOnly, bool isNullable, int fieldIndex, int maxLength, byte scale, byte precision)
		{
			Name = fieldName;
			ContainingObjectName = containingObjectName;
			_dataType = dataType;
			_dataTypeName = dataType.AssemblyQualifiedName;
			IsPrimaryKey = isPrimaryKey;
			IsForeignKey = isForeignKey;
			IsReadOnly = isReadOnly;
			IsNullable = isNullable;
			FieldIndex = fieldIndex;
			MaxLength = maxLength;
			Scale = scale;
			Precision = precision;
		}

		public string Name { get; private set; }
		public string ContainingObjectName { get; private set; }
		public Type DataType { get { return _dataType ?? (_dataType = Type.GetType(_dataTypeName)); } }
		public bool IsPrimaryKey { get; private set; }
		public bool IsForeignKey { get; private set; }
		public bool IsReadOnly { get; private set; }
		public bool IsNullable { get; private set; }
		public int FieldIndex { get; private set; }
		public int MaxLength { get; private set; }
		public byte Scale { get; private set; }
		public byte Precision { get; private set; }
	}

	/// <summary>A field of either template.</summary>
	public partial interface IEntityFieldCore : IFieldInfo
	{
		/// <summary>Setting it marks the field changed.</summary>
		object CurrentValue { get; set; }
		/// <summary>The value as read from the database.</summary>
		object DbValue { get; }
		bool IsChanged { get; set; }
		/// <summary>Whether the database value is null.</summary>
		bool IsNull { get; set; }
		/// <summary>Writes both values as loaded, leaving IsChanged alone.</summary>
		void ForcedCurrentValueWrite(object value, object dbValue);
	}

	/// <summary>A field of the adapter template.</summary>
	public partial interface IEntityField2 : IEntityFieldCore
	{
	}

	/// <summary>What the fields of both templates (and EntityProperty) share: the metadata read from the
	/// field info, and the current and database values with the IsChanged / IsNull flags.</summary>
	[Serializable]
	public abstract partial class EntityFieldBase : IEntityFieldCore
	{
		private IFieldInfo _fieldInfo;
		private object _currentValue;
		private object _dbValue;
		private bool _isChanged;
		// A field nobody has read from the database holds no database value.
		private bool _isNull = true;

		protected EntityFieldBase(IFieldInfo fieldInfo)
		{
			_fieldInfo = fieldInfo;
		}

		public IFieldInfo FieldInfo { get { return _fieldInfo; } }
		public string Name { get { return _fieldInfo.Name; } }
		public string ContainingObjectName { get { return _fieldInfo.ContainingObjectName; } }
		public int FieldIndex { get { return _fieldInfo.FieldIndex; } }
		public Type DataType { get { return _fieldInfo.DataType; } }
		public bool IsPrimaryKey { get { return _fieldInfo.IsPrimaryKey; } }
		public bool IsForeignKey { get { return _fieldInfo.IsForeignKey; } }

		public object CurrentValue
		{
			get { return _currentValue; }
			set
			{
				_currentValue = value;
				_isChanged = true;
			}
		}

		public object DbValue { get { return _dbValue; } }

		public bool IsChanged
		{
			get { return _isChanged; }
			set { _isChanged = value; }
		}

		public virtual bool IsNull
		{
			get { return _isNull; }
			set { _isNull = value; }
		}

		public virtual void ForcedCurrentValueWrite(object value, object dbValue)
		{
			_currentValue = value;
			_dbValue = dbValue;
			_isNull = (dbValue == null);
		}
	}

	[Serializable]
	public partial class EntityField2 : EntityFieldBase, IEntityField2
	{
		public EntityField2(IFieldInfo fieldInfo) : base(fieldInfo)
		{
		}
	}

	/// <summary>The field set of an adapter-template entity or a resultset.</summary>
	public partial interface IEntityFields2 : IEntityFieldsCore
	{
		new IEntityField2 this[int index] { get; set; }
	}

	[Serializable]
	public partial class EntityFields2 : EntityFieldsBase<IEntityField2>, IEntityFields2
	{
		[NonSerialized]
		private IInheritanceInfoProvider _inheritanceInfoProvider;
		private Dictionary<string, int> _entityFieldStartIndexesPerEntity;

		/// <summary>An empty set of amountFields slots, filled through the indexer.</summary>
		public EntityFields2(int amountFields, IInheritanceInfoProvider inheritanceInfoProviderToUse, Dictionary<string, int> entityFieldStartIndexesPerEntity)
			: base(amountFields)
		{
			_inheritanceInfoProvider = inheritanceInfoProviderToUse;
			_entityFieldStartIndexesPerEntity = entityFieldStartIndexesPerEntity;
		}
	}
}
