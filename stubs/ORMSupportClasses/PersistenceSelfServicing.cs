// Stand-in for the ORM runtime, written from this code's callers (not the product's source).
// Self-servicing persistence of EntityBase: the entity saves, deletes and refetches itself in the
// in-memory store (see PersistenceStore.cs), inside its transaction when it was enlisted in one.
using System;
using System.Collections.Generic;

namespace SD.LLBLGen.Pro.ORMSupportClasses
{
	public abstract partial class EntityBase : ITransactionalElement
	{
		[NonSerialized]
		private ITransaction _transaction;

		public ITransaction Transaction
		{
			get { return _transaction; }
			set { _transaction = value; }
		}

		public bool Save()
		{
			return Save(false);
		}

		/// <summary>With recurse, the related entities the navigators hold are saved as well.</summary>
		public bool Save(bool recurse)
		{
			return SaveInStore(this, recurse, TransactionBase.JournalOf(this));
		}

		/// <summary>Delete() deletes the entity's stored row; false when there is none.</summary>
		partial void DeleteFromStore(ref bool deleted)
		{
			deleted = InMemoryStore.Delete(this, TransactionBase.JournalOf(this));
		}

		/// <summary>Refetch() reloads the values from the stored row; false when there is none.</summary>
		partial void RefetchFromStore(ref bool refetched)
		{
			refetched = InMemoryStore.Refetch(this);
		}

		internal static bool SaveInStore(IEntity entity, bool recurse, StoreTransaction journal)
		{
			return InMemoryStore.SaveGraph(entity, true, recurse, journal, new HashSet<IEntityCore>(ReferenceEqualityComparer.Instance));
		}
	}
}
