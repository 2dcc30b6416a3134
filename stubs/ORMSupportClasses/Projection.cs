// Stand-in for the ORM runtime, written from this code's callers (not the product's source).
// Projections of entities into a DataTable: one row per entity, one column per projector. A
// projector over an entity field reads the field of the same name of each entity (not the projector
// field's own value); one over another source (an EntityProperty) reads the property of that name.
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;

namespace SD.LLBLGen.Pro.ORMSupportClasses
{
	public partial interface IEntityPropertyProjector
	{
		/// <summary>The column the value goes to.</summary>
		string ProjectedResultName { get; }
		IEntityFieldCore ProjectionSource { get; }
	}

	public partial class EntityPropertyProjector : IEntityPropertyProjector
	{
		private readonly IEntityFieldCore _projectionSource;
		private readonly string _projectedResultName;

		public EntityPropertyProjector(IEntityFieldCore projectionSource, string projectedResultName)
		{
			_projectionSource = projectionSource;
			_projectedResultName = projectedResultName;
		}

		public IEntityFieldCore ProjectionSource { get { return _projectionSource; } }
		public string ProjectedResultName { get { return _projectedResultName; } }

		/// <summary>Adds a row per entity, in the given order; missing columns are created, typed by
		/// the source's type (a field's DataType, a property's type); nulls go in as DBNull.</summary>
		internal static void Project<TEntity>(IList<TEntity> entities, List<IEntityPropertyProjector> projectors, DataTable destination)
			where TEntity : class, IEntityCore
		{
			foreach(TEntity entity in entities)
			{
				DataRow row = destination.NewRow();
				foreach(IEntityPropertyProjector projector in projectors)
				{
					Type valueType;
					object value = ReadValue(entity, projector.ProjectionSource, out valueType);
					if(!destination.Columns.Contains(projector.ProjectedResultName))
					{
						destination.Columns.Add(projector.ProjectedResultName, Nullable.GetUnderlyingType(valueType) ?? valueType);
					}
					row[projector.ProjectedResultName] = value ?? DBNull.Value;
				}
				destination.Rows.Add(row);
			}
		}

		private static object ReadValue(IEntityCore entity, IEntityFieldCore source, out Type valueType)
		{
			if(!(source is IEntityField2) && !(source is IEntityField))
			{
				PropertyInfo property = entity.GetType().GetProperty(source.Name);
				valueType = property.PropertyType;
				return property.GetValue(entity, null);
			}
			IEntityFieldCore field = entity.GetFieldByName(source.Name);
			valueType = field.DataType;
			return field.CurrentValue;
		}
	}
}
