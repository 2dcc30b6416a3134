// Stand-in for the ORM runtime, written from this code's callers (not the product's source).
// The self-servicing template: entity interface IEntity and base class EntityBase, its field
// EntityField and field set EntityFields, and its factory interface IEntityFactory. An entity keeps
// its field values and flags like the adapter template's EntityBase2; it is persisted by itself
// (Refetch / Delete go to the store through the seams below).
using System;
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
	public partial class EntityField : EntityFieldBase, IEntityField
	{
		private IFieldPersistenceInfo _persistenceInfo;

		public EntityField(IFieldInfo fieldInfo, IFieldPersistenceInfo persistenceInfo) : base(fieldInfo)
		{
			_persistenceInfo = persistenceInfo;
		}

		public Type ActualDotNetType { get { return DataType; } }
	}

	[Serializable]
	public partial class EntityFields : EntityFieldsBase<IEntityField>, IEntityFields
	{
		/// <summary>A field set with one new field per info, in field index order.</summary>
		public EntityFields(IList<IFieldInfo> fieldInfos) : base(fieldInfos.Count)
		{
			foreach(IFieldInfo info in fieldInfos)
			{
				this[info.FieldIndex] = new EntityField(info, null);
			}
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

		public virtual List<IEntityFieldCore> PrimaryKeyFields { get { return InMemoryStore.PrimaryKeyFieldsOf(this); } }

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
