// Stand-in for the ORM runtime's self-servicing transactions, written from this code's callers (not
// the product's source). A TransactionBase is a transaction on the in-memory store (see
// PersistenceStore.cs): what its enlisted entities and collections write is undone by Rollback, kept
// by Commit. Disposing a transaction that was neither committed nor rolled back rolls it back.
using System;
using System.Collections.Generic;
using System.Data;

namespace SD.LLBLGen.Pro.ORMSupportClasses
{
	public partial interface ITransaction : IDisposable
	{
		void Commit();
		void Rollback();
		string Name { get; }
	}

	/// <summary>An entity or collection that can do its persistence work inside a transaction.</summary>
	public partial interface ITransactionalElement
	{
		/// <summary>The transaction it takes part in; null when none.</summary>
		ITransaction Transaction { get; set; }
	}

	public partial class TransactionBase : ITransaction
	{
		private readonly IsolationLevel _isolationLevel;
		private readonly string _name;
		private readonly List<ITransactionalElement> _elements = new List<ITransactionalElement>();
		private StoreTransaction _journal = new StoreTransaction();

		public TransactionBase(IsolationLevel transactionIsolationLevel, string name)
		{
			_isolationLevel = transactionIsolationLevel;
			_name = name;
		}

		public string Name { get { return _name; } }

		internal StoreTransaction Journal { get { return _journal; } }

		/// <summary>Enlists the element: its saves and deletes from now on belong to this transaction.</summary>
		public void Add(ITransactionalElement elementToAdd)
		{
			elementToAdd.Transaction = this;
			_elements.Add(elementToAdd);
		}

		public void Commit()
		{
			_journal.Commit();
			End();
		}

		public void Rollback()
		{
			_journal.Rollback();
			End();
		}

		/// <summary>The elements leave the transaction.</summary>
		private void End()
		{
			foreach(ITransactionalElement element in _elements)
			{
				if(element.Transaction == this)
				{
					element.Transaction = null;
				}
			}
			_elements.Clear();
		}

		public void Dispose()
		{
			Rollback();
		}

		/// <summary>The journal of the element's transaction, if it is one on the store.</summary>
		internal static StoreTransaction JournalOf(ITransactionalElement element)
		{
			TransactionBase transaction = element.Transaction as TransactionBase;
			return transaction == null ? null : transaction._journal;
		}
	}
}
