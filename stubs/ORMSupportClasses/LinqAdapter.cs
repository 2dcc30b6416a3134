// Stand-in for the ORM runtime's LINQ support, written from this code's callers (not the product's
// source). DataSource2 reads the adapter's entities from the in-memory store (see
// PersistenceStore.cs): copies of the stored entities of TEntity, as a fetch returns them.
using System;
using System.Collections.Generic;
using SD.LLBLGen.Pro.ORMSupportClasses;

namespace SD.LLBLGen.Pro.LinqSupportClasses
{
	public partial class DataSource2<TEntity>
	{
		partial void GetEntitiesFromAdapter(ref IEnumerable<TEntity> entities)
		{
			List<TEntity> copies = new List<TEntity>();
			foreach(IEntityCore row in InMemoryStore.Select(typeof(TEntity), null))
			{
				copies.Add((TEntity)InMemoryStore.CopyOf(row));
			}
			entities = copies;
		}
	}
}
