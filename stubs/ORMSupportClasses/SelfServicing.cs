// Stand-in for the ORM runtime, written from this code's callers (not the product's source).
// The self-servicing template: entity interface IEntity and base class EntityBase, its field
// EntityField and field set EntityFields, and its factory interface IEntityFactory. An entity keeps
// its field values and flags like the adapter template's EntityBase2; it is persisted by itself
// (Refetch / Delete go to the store through the seams below).
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace SD.LLBLGen.Pro.ORMSupportClasses
{
	/// <summary>An entity of the self-servicing template.</summary>
	public partial interface IEntity : IEntityCore
	{
		new IEntityFields Fields { get; }
		IEntityFactory GetEntityFactory();
		/// <summary>Reloads the entity in place from the store.</summary>
		bool Refetch();
		/// <summary>Deletes the entity from the store.</summary>
		bool Delete();
	}

	public partial interface IEntityCollection : IEntityCollectionCore
	{
	}

	public partial interface IEntityFactory : IEntityFactoryCore
	{
		new IEntity Create();
		IEntityCollection CreateEntityCollection();
	}

	/// <summary>A field of the self-servicing template.</summary>
	public partial interface IEntityField : IEntityFieldCore
	{
		Type ActualDotNetType { get; }
	}

	public partial interface IEntityFields : IEntityFieldsCore
	{
		new IEntityField this[int index] { get; }
		new IEntityField this[string name] { get; }
	}

	[Serializable]
	public partial class EntityField : IEntityField
	{
		private IFieldInfo _fieldInfo;
		private IFieldPersistenceInfo _persistenceInfo;
		private object _currentValue;
		private object _dbValue;
		private bool _isChanged;
		private bool _isNull = true;

		public EntityField(IFieldInfo fieldInfo, IFieldPersistenceInfo persistenceInfo)
		{
			_fieldInfo = fieldInfo;
			_persistenceInfo = persistenceInfo;
		}

		public string Name { get { return _fieldInfo.Name; } }
		public string ContainingObjectName { get { return _fieldInfo.ContainingObjectName; } }
		public string ActualContainingObjectName { get { return _fieldInfo.ContainingObjectName; } }
		public int FieldIndex { get { return _fieldInfo.FieldIndex; } }
		public Type DataType { get { return _fieldInfo.DataType; } }
		public Type ActualDotNetType { get { return _fieldInfo.DataType; } }
		public bool IsPrimaryKey { get { return _fieldInfo.IsPrimaryKey; } }
		public bool IsForeignKey { get { return _fieldInfo.IsForeignKey; } }
		public bool IsReadOnly { get { return _fieldInfo.IsReadOnly; } }
		public bool IsNullable { get { return _fieldInfo.IsNullable; } }
		public int MaxLength { get { return _fieldInfo.MaxLength; } }
		public byte Scale { get { return _fieldInfo.Scale; } }
		public byte Precision { get { return _fieldInfo.Precision; } }
		public string Alias { get { return _fieldInfo.Name; } }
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

		public object DbValue { get { return _dbValue; } }

		public bool IsChanged
		{
			get { return _isChanged; }
			set { _isChanged = value; }
		}

		public bool IsNull
		{
			get { return _isNull; }
			set { _isNull = value; }
		}

		public void ForcedCurrentValueWrite(object value, object dbValue)
		{
			_currentValue = value;
			_dbValue = dbValue;
			_isNull = (dbValue == null);
		}

		public IEntityFieldCore Clone()
		{
			return (IEntityFieldCore)MemberwiseClone();
		}
	}

	[Serializable]
	public partial class EntityFields : IEntityFields
	{
		private IEntityField[] _fields;
		private bool _isDirty;
		private EntityState _state = EntityState.New;

		/// <summary>A field set with one new field per info, in field index order.</summary>
		public EntityFields(IList<IFieldInfo> fieldInfos)
		{
			_fields = new IEntityField[fieldInfos.Count];
			foreach(IFieldInfo info in fieldInfos)
			{
				_fields[info.FieldIndex] = new EntityField(info, null);
			}
		}

		public IEntityField this[int index] { get { return _fields[index]; } }

		public IEntityField this[string name]
		{
			get
			{
				foreach(IEntityField field in _fields)
				{
					if(field.Name == name)
					{
						return field;
					}
				}
				return null;
			}
		}

		IEntityFieldCore IEntityFieldsCore.this[int index] { get { return _fields[index]; } }
		IEntityFieldCore IEntityFieldsCore.this[string name] { get { return this[name]; } }

		public int Count { get { return _fields.Length; } }

		public bool IsDirty
		{
			get { return _isDirty; }
			set { _isDirty = value; }
		}

		public EntityState State
		{
			get { return _state; }
			set { _state = value; }
		}

		public IEnumerator<IEntityFieldCore> GetEnumerator()
		{
			return ((IEnumerable<IEntityFieldCore>)_fields).GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	/// <summary>Base class of self-servicing entities.</summary>
	[Serializable]
	public abstract partial class EntityBase : IEntity
	{
		private IEntityFields _fields;
		private bool _isNew = true;
		private string _entityName;
		private Guid _objectID = Guid.NewGuid();

		[field: NonSerialized]
		public event PropertyChangedEventHandler PropertyChanged;

		protected EntityBase(string name, IEntityFields fields)
		{
			_entityName = name ?? GetType().Name;
			_fields = fields;
		}

		public Guid ObjectID { get { return _objectID; } }

		public virtual IEntityFields Fields { get { return _fields; } }

		IEntityFieldsCore IEntityCore.Fields { get { return _fields; } }

		public virtual bool IsNew
		{
			get { return _isNew; }
			set { _isNew = value; }
		}

		public virtual bool IsDirty
		{
			get { return _fields.IsDirty; }
			set { _fields.IsDirty = value; }
		}

		public virtual string LLBLGenProEntityName { get { return _entityName; } }

		public virtual int LLBLGenProEntityTypeValue { get { return 0; } }

		public virtual List<IEntityFieldCore> PrimaryKeyFields
		{
			get
			{
				List<IEntityFieldCore> toReturn = new List<IEntityFieldCore>();
				foreach(IEntityFieldCore entityField in _fields)
				{
					if(entityField.IsPrimaryKey)
					{
						toReturn.Add(entityField);
					}
				}
				return toReturn;
			}
		}

		public IEntityFactory GetEntityFactory()
		{
			return CreateEntityFactory();
		}

		protected abstract IEntityFactory CreateEntityFactory();

		public virtual List<IEntityRelation> GetAllRelations() { return new List<IEntityRelation>(); }

		/// <summary>The related entity or collection per navigator name; none for an entity without relations.</summary>
		public virtual Dictionary<string, object> GetRelatedData() { return new Dictionary<string, object>(); }

		public object GetCurrentFieldValue(int fieldIndex)
		{
			return _fields[fieldIndex].CurrentValue;
		}

		public IEntityFieldCore GetFieldByName(string fieldName)
		{
			return _fields[fieldName];
		}

		public bool SetNewFieldValue(string fieldName, object value)
		{
			IEntityField field = _fields[fieldName];
			if(field == null)
			{
				throw new ArgumentException(string.Format("Field '{0}' is not a field of '{1}'.", fieldName, _entityName));
			}
			return SetValue(field.FieldIndex, value);
		}

		protected object GetValue(int fieldIndex)
		{
			return _fields[fieldIndex].CurrentValue;
		}

		/// <summary>Stores a changed value, marks field and entity changed and raises PropertyChanged
		/// with the field name; false when the value is unchanged.</summary>
		protected bool SetValue(int fieldIndex, object value)
		{
			IEntityField field = _fields[fieldIndex];
			if(Object.Equals(field.CurrentValue, value))
			{
				return false;
			}
			field.CurrentValue = value;
			_fields.IsDirty = true;
			OnPropertyChanged(field.Name);
			return true;
		}

		protected virtual void OnPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if(handler != null)
			{
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		/// <summary>Seams for the store of the persistence stand-in: an implementation reloads or
		/// deletes the entity and sets the flag when it did. Left unimplemented, nothing is stored.</summary>
		partial void RefetchFromStore(ref bool refetched);
		partial void DeleteFromStore(ref bool deleted);

		public virtual bool Refetch()
		{
			bool refetched = false;
			RefetchFromStore(ref refetched);
			return refetched;
		}

		public virtual bool Delete()
		{
			bool deleted = false;
			DeleteFromStore(ref deleted);
			return deleted;
		}
	}
}
