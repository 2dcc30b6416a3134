// Stand-in for the ORM runtime, written from this code's callers (not the product's source).
// Field members shared by both templates: the field set every entity exposes through IEntityCore
// (by index and by name), the rest of a field's metadata, and field clones.
using System;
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

	public partial class EntityField2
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

	public partial class EntityFields2
	{
		/// <summary>An empty resultset field list of amountFields slots.</summary>
		public EntityFields2(int amountFields) : this(amountFields, null, null) { }

		public IEntityField2 this[string name]
		{
			get
			{
				foreach(IEntityField2 field in _fields)
				{
					if(field != null && field.Name == name)
					{
						return field;
					}
				}
				return null;
			}
		}

		public void DefineField(IEntityField2 field, int index)
		{
			_fields[index] = field;
		}

		IEntityFieldCore IEntityFieldsCore.this[int index] { get { return _fields[index]; } }
		IEntityFieldCore IEntityFieldsCore.this[string name] { get { return this[name]; } }
	}
}
