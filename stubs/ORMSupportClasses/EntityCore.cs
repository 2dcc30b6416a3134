// Stand-in for the ORM runtime, written from this code's callers (not the product's source).
// Entity core: the entity interfaces and the adapter-template base class EntityBase2, which keeps
// field values, the IsNew / IsDirty flags, raises PropertyChanged and compares by primary key.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace SD.LLBLGen.Pro.ORMSupportClasses
{
	/// <summary>Members shared by the entities of both templates.</summary>
	public partial interface IEntityCore : INotifyPropertyChanged
	{
		bool IsNew { get; set; }
		bool IsDirty { get; set; }
		string LLBLGenProEntityName { get; }
		int LLBLGenProEntityTypeValue { get; }
	}

	/// <summary>An entity of the adapter template.</summary>
	public partial interface IEntity2 : IEntityCore
	{
		new IEntityFields2 Fields { get; }
		IEntityFactory2 GetEntityFactory();
	}

	/// <summary>Custom validation of field values; a false answer rejects the value in SetValue.</summary>
	public partial interface IValidator
	{
		bool ValidateFieldValue(IEntityCore involvedEntity, int fieldIndex, object value);
	}

	/// <summary>Gives the value a field reads as when it holds null.</summary>
	public partial interface ITypeDefaultValue
	{
		object DefaultValue(Type defaultValueType);
	}

	public enum EntityState { New, Fetched, OutOfSync, Deleted }

	public enum InheritanceHierarchyType { None, TargetPerEntity, TargetPerEntityHierarchy }

	/// <summary>Base class of adapter-template entities.</summary>
	[Serializable]
	public abstract partial class EntityBase2 : IEntity2
	{
		private IEntityFields2 _fields;
		private bool _isNew;
		private IValidator _validator;
		private string _entityName;
		[NonSerialized]
		private ITypeDefaultValue _typeDefaultValueProvider;

		public event PropertyChangedEventHandler PropertyChanged;

		protected EntityBase2() : this(null) { }

		protected EntityBase2(string name)
		{
			_entityName = name ?? GetType().Name;
		}

		public virtual IEntityFields2 Fields
		{
			get { return _fields; }
			protected internal set { _fields = value; }
		}

		public virtual bool IsNew
		{
			get { return _isNew; }
			set { _isNew = value; }
		}

		/// <summary>Kept in the fields object, so entity and fields agree.</summary>
		public virtual bool IsDirty
		{
			get { return _fields != null && _fields.IsDirty; }
			set { _fields.IsDirty = value; }
		}

		public virtual IValidator Validator
		{
			get { return _validator; }
			set { _validator = value; }
		}

		public virtual string LLBLGenProEntityName { get { return _entityName; } }

		public virtual int LLBLGenProEntityTypeValue { get { return 0; } }

		/// <summary>The fields flagged as primary key, in field order.</summary>
		public virtual List<IEntityFieldCore> PrimaryKeyFields { get { return InMemoryStore.PrimaryKeyFieldsOf(this); } }

		public virtual Dictionary<string, string> CustomPropertiesOfType { get { return new Dictionary<string, string>(); } }

		public virtual Dictionary<string, Dictionary<string, string>> FieldsCustomPropertiesOfType { get { return new Dictionary<string, Dictionary<string, string>>(); } }

		protected virtual bool LLBLGenProIsSubType { get { return false; } }

		protected virtual InheritanceHierarchyType LLBLGenProIsInHierarchyOfType { get { return InheritanceHierarchyType.None; } }

		public IEntityFactory2 GetEntityFactory()
		{
			return CreateEntityFactory();
		}

		protected abstract IEntityFactory2 CreateEntityFactory();

		protected virtual ITypeDefaultValue CreateTypeDefaultValueProvider()
		{
			return null;
		}

		protected virtual IInheritanceInfoProvider GetInheritanceInfoProvider()
		{
			return null;
		}

		/// <summary>The stored value, or the type default when it is null and returnDefaultIfNull is set.</summary>
		protected object GetValue(int fieldIndex, bool returnDefaultIfNull)
		{
			IEntityField2 field = _fields[fieldIndex];
			object value = field.CurrentValue;
			if(value == null && returnDefaultIfNull)
			{
				if(_typeDefaultValueProvider == null)
				{
					_typeDefaultValueProvider = CreateTypeDefaultValueProvider();
				}
				if(_typeDefaultValueProvider != null)
				{
					value = _typeDefaultValueProvider.DefaultValue(field.DataType);
				}
			}
			return value;
		}

		/// <summary>Stores the value, marks field and entity changed and raises PropertyChanged with the
		/// field name. An equal value or one the validator rejects is not stored; false is returned.</summary>
		protected bool SetValue(int fieldIndex, object value)
		{
			IEntityField2 field = _fields[fieldIndex];
			if(Object.Equals(field.CurrentValue, value))
			{
				return false;
			}
			if(_validator != null && !_validator.ValidateFieldValue(this, fieldIndex, value))
			{
				return false;
			}
			field.CurrentValue = value;
			_fields.IsDirty = true;
			if(field.IsForeignKey && field.DataType == typeof(string))
			{
				PerformDesyncSetupFKFieldChange(fieldIndex);
			}
			// A navigator the new key desyncs is dropped first; its change is raised after the field's own.
			IList<string> droppedNavigators = field.IsForeignKey ? DesyncRelatedEntities(field) : Array.Empty<string>();
			OnPropertyChanged(field.Name);
			foreach(string navigatorName in droppedNavigators)
			{
				OnPropertyChanged(navigatorName);
			}
			return true;
		}

		protected bool CheckIfCurrentFieldValueIsNull(int fieldIndex)
		{
			object value = _fields[fieldIndex].CurrentValue;
			return value == null || value == DBNull.Value;
		}

		protected virtual void OnPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if(handler != null)
			{
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		#region Hooks for generated and user code; the base has nothing to do in them
		protected virtual void OnInitializing() { }
		protected virtual void OnInitialized() { }
		protected virtual void OnInitClassMembersComplete() { }
		protected virtual void PerformDependencyInjection() { }
		protected virtual void PerformDesyncSetupFKFieldChange(int fieldIndex) { }
		protected virtual void AddInternalsToContext() { }
		protected virtual bool CheckOneWayRelations(string propertyName) { return true; }
		#endregion

		/// <summary>The entity's relations; an entity without relations has none. The other relation
		/// members are in EntityRelatedData.cs.</summary>
		public virtual List<IEntityRelation> GetAllRelations() { return new List<IEntityRelation>(); }

		/// <summary>Equal when the same instance, or, once neither is new, the same entity type with the
		/// same primary key values.</summary>
		public override bool Equals(object obj)
		{
			EntityBase2 other = obj as EntityBase2;
			if(other == null)
			{
				return false;
			}
			if(Object.ReferenceEquals(this, other))
			{
				return true;
			}
			if(_isNew || other._isNew || other.GetType() != GetType())
			{
				return false;
			}
			List<IEntityFieldCore> pk = PrimaryKeyFields;
			List<IEntityFieldCore> otherPk = other.PrimaryKeyFields;
			if(pk.Count == 0 || pk.Count != otherPk.Count)
			{
				return false;
			}
			for(int i = 0; i < pk.Count; i++)
			{
				if(!Object.Equals(pk[i].CurrentValue, otherPk[i].CurrentValue))
				{
					return false;
				}
			}
			return true;
		}

		public override int GetHashCode()
		{
			if(_isNew)
			{
				return RuntimeHelpers.GetHashCode(this);
			}
			HashCode hash = new HashCode();
			hash.Add(GetType());
			foreach(IEntityFieldCore field in PrimaryKeyFields)
			{
				hash.Add(field.CurrentValue);
			}
			return hash.ToHashCode();
		}
	}
}
