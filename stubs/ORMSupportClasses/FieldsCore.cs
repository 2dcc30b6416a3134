// Stand-in for the ORM runtime, written from this code's callers (not the product's source).
// Field members shared by both templates: the field set every entity exposes through IEntityCore
// (by index and by name) and EntityFieldsBase behind both field set classes, the rest of a field's
// metadata, and field clones.
using System;
using System.Collections;
using System.Collections.Generic;

namespace SD.LLBLGen.Pro.ORMSupportClasses
{
	public enum AggregateFunction { None, Count, Sum, Avg, Min, Max }

	/// <summary>The field set of an entity of either template, in field index order.</summary>
	public partial interface IEntityFieldsCore : IEnumerable<IEntityFieldCore>
	{
		IEntityFieldCore this[int index] { get; }
		/// <summary>The field of that name; null when there is none.</summary>
		IEntityFieldCore this[string name] { get; }
		int Count { get; }
		bool IsDirty { get; set; }
		EntityState State { get; set; }
	}

	public partial interface IEntityFieldCore
	{
		/// <summary>Name of the entity class the field is in.</summary>
		string ActualContainingObjectName { get; }
		string Alias { get; }
		string ObjectAlias { get; }
		bool ActAsDerivedTableField { get; }
		bool IsInMultiTargetEntity { get; }
		AggregateFunction AggregateFunctionToApply { get; }
		/// <summary>An independent copy: writes to it leave the original alone.</summary>
		IEntityFieldCore Clone();
	}

	public partial interface IEntityFields2
	{
		new IEntityField2 this[string name] { get; }
		void DefineField(IEntityField2 field, int index);
	}

	public abstract partial class EntityFieldBase
	{
		public bool IsReadOnly { get { return _fieldInfo.IsReadOnly; } }
		public bool IsNullable { get { return _fieldInfo.IsNullable; } }
		public int MaxLength { get { return _fieldInfo.MaxLength; } }
		public byte Scale { get { return _fieldInfo.Scale; } }
		public byte Precision { get { return _fieldInfo.Precision; } }
		public string ActualContainingObjectName { get { return _fieldInfo.ContainingObjectName; } }
		public string Alias { get { return _fieldInfo.Name; } }
		public string ObjectAlias { get { return string.Empty; } }
		public bool ActAsDerivedTableField { get { return false; } }
		public bool IsInMultiTargetEntity { get { return false; } }
		public AggregateFunction AggregateFunctionToApply { get { return AggregateFunction.None; } }

		public IEntityFieldCore Clone()
		{
			return (IEntityFieldCore)MemberwiseClone();
		}
	}

	/// <summary>What the field sets of both templates share: the fields in index order, found by
	/// index or by name, and the IsDirty / State flags.</summary>
	[Serializable]
	public abstract partial class EntityFieldsBase<TField> : IEntityFieldsCore
		where TField : class, IEntityFieldCore
	{
		private TField[] _fields;
		private bool _isDirty;
		private EntityState _state = EntityState.New;

		protected EntityFieldsBase(int amountFields)
		{
			_fields = new TField[amountFields];
		}

		public TField this[int index]
		{
			get { return _fields[index]; }
			set { _fields[index] = value; }
		}

		/// <summary>The field of that name; null when there is none. Empty slots are skipped.</summary>
		public TField this[string name]
		{
			get
			{
				foreach(TField field in _fields)
				{
					if(field != null && field.Name == name)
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

	public partial class EntityFields2
	{
		/// <summary>An empty resultset field list of amountFields slots.</summary>
		public EntityFields2(int amountFields) : this(amountFields, null, null) { }

		public void DefineField(IEntityField2 field, int index)
		{
			this[index] = field;
		}
	}
}
