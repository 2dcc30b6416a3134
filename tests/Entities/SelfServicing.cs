// A small self-servicing entity (NoteEntity: Guid Id, Text) with its factory and collection, and the
// generated-style Transaction class that LLBLGenCommon.CreateTransaction looks up in HelperClasses.
using System;
using System.Data;
using SD.LLBLGen.Pro.ORMSupportClasses;
using TorleVio.Tests.Entities.EntityClasses;

namespace TorleVio.Tests.Entities.EntityClasses
{
	[Serializable]
	public class NoteEntity : EntityBase
	{
		/// <summary>
		/// The fields are declared inline rather than taken from FieldInfoProvider: Id at index 0
		/// and nullable Text at index 1 with a length of 50.
		/// </summary>
		public NoteEntity() : base("NoteEntity", new EntityFields(new IFieldInfo[] {
			new FieldInfo("Id", "NoteEntity", typeof(Guid), true, false, false, false, 0, 0, 0, 0),
			new FieldInfo("Text", "NoteEntity", typeof(string), false, false, false, true, 1, 50, 0, 0) }))
		{
			// A fresh Guid is set as the key, but unlike CommonEntityBase no IsNew flag is set
			// here.
			Fields[0].CurrentValue = Guid.NewGuid();
		}

		public Guid Id { get { return (Guid)GetValue(0); } }
		public string Text { get { return (string)GetValue(1); } set { SetValue(1, value); } }
		protected override IEntityFactory CreateEntityFactory() { return new NoteFactory(); }
	}

	public class NoteCollection : EntityCollectionBase<NoteEntity>
	{
		public NoteCollection() : base(new NoteFactory()) { }
	}

	public class NoteFactory : IEntityFactory
	{
		public string ForEntityName { get { return "NoteEntity"; } }
		public IEntity Create() { return new NoteEntity(); }
		/// <summary>
		/// The explicit implementation lets callers through IEntityFactoryCore receive the same
		/// NoteEntity.
		/// </summary>
		IEntityCore IEntityFactoryCore.Create() { return Create(); }
		public IEntityCollection CreateEntityCollection() { return new NoteCollection(); }
	}
}

namespace TorleVio.Tests.Entities.HelperClasses
{
	public class Transaction : TransactionBase
	{
		/// <summary>
		/// The isolation level and name go to the base class unchanged.
		/// </summary>
		public Transaction(IsolationLevel transactionIsolationLevel, string name) : base(transactionIsolationLevel, name) { }
	}
}
