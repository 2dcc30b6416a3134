/*
 * Tests the contrivance feature through caller-side subclasses. OrderEntity and CustomerEntity
 * each carry a PreviewContrivanceManager, whose preview adapter is a SqlPreviewAdapter that
 * records SQL text and its filter instead of fetching. The first test has GraphExtender attach a
 * placeholder customer to an order and checks several things: the placeholder's contrived key is
 * the recorded SELECT, a repeat extend reuses it, and the manager survives binary cloning. The
 * second test saves a plain order graph and checks the two things the manager builds: a predicate
 * bucket that fetches the order's customer, and a scalar subquery for one customer field.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.Serialization;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using SD.LLBLGen.Pro.ORMSupportClasses;
using TorleVio.Framework.LLBLGen.Contrivance;
using TorleVio.Framework.LLBLGen.Graph;
using TorleVio.Framework.Support.Serialization;
using TorleVio.Tests.Entities.HelperClasses;
using TorleVio.Tests.Export.EntityClasses;

namespace TorleVio.Tests.Export.EntityClasses
{
	// The caller's contrivable entities; the library finds entity types by name in an "EntityClasses" namespace.
	[Serializable]
	public class OrderEntity : Entities.EntityClasses.OrderEntity, IContrivableEntity
	{
		/// <summary>
		/// The default constructor gives each instance its own manager, so every new contrivable
		/// order can hold contrived keys without further setup.
		/// </summary>
		public OrderEntity() { ContrivanceManager = new PreviewContrivanceManager(); }
		/// <summary>
		/// The base restores the entity data first, then the helper restores the contrivance state
		/// onto this instance; the clone assertions expect a distinct manager with the same
		/// ContrivedPk.
		/// </summary>
		protected OrderEntity(SerializationInfo info, StreamingContext context) : base(info, context) { ContrivableEntitySerializationHelper.DeserializingEntity(this, info, context); }
		public IContrivanceManager ContrivanceManager { get; set; }
		/// <summary>
		/// Entity data is written before the contrivance state, the same order the deserializing
		/// constructor reads it back in. The test expects cloning an order whose ContrivanceManager
		/// is null to throw an exception naming it.
		/// </summary>
		public override void GetObjectData(SerializationInfo info, StreamingContext context) { base.GetObjectData(info, context); ContrivableEntitySerializationHelper.SerializingEntity(this, info, context); }
	}

	/// <summary>
	/// Mirrors the order subclass, so a placeholder customer keeps its manager and contrived key
	/// when the owning order is cloned.
	/// </summary>
	[Serializable]
	public class CustomerEntity : Entities.EntityClasses.CustomerEntity, IContrivableEntity
	{
		public CustomerEntity() { ContrivanceManager = new PreviewContrivanceManager(); }
		protected CustomerEntity(SerializationInfo info, StreamingContext context) : base(info, context) { ContrivableEntitySerializationHelper.DeserializingEntity(this, info, context); }
		public IContrivanceManager ContrivanceManager { get; set; }
		public override void GetObjectData(SerializationInfo info, StreamingContext context) { base.GetObjectData(info, context); ContrivableEntitySerializationHelper.SerializingEntity(this, info, context); }
	}

	/// <summary>
	/// Only the source of the SQL generator adapter changes; all contrivance logic comes from the
	/// ContrivanceManager base.
	/// </summary>
	[Serializable]
	public class PreviewContrivanceManager : ContrivanceManager
	{
		protected override ISqlGeneratorAdapter GetPreviewAdapter() { return new SqlPreviewAdapter(); }
	}

	/// <summary>The caller's SQL generator: a typed list fetch records its SELECT and filter instead of running.</summary>
	public class SqlPreviewAdapter : DataAccessAdapterBase, ISqlGeneratorAdapter
	{
		/// <summary>
		/// One SELECT string is appended for each typed-list fetch, in call order; Filters holds
		/// that call's bucket at the same index.
		/// </summary>
		private readonly List<string> _sqlCommands = new List<string>();
		public readonly List<IRelationPredicateBucket> Filters = new List<IRelationPredicateBucket>();
		public IList<string> SqlCommands { get { return _sqlCommands; } }
		public event EventHandler SqlGenerated;
		/// <summary>
		/// This is raised only after both lists are updated, so handlers already see the new entry.
		/// </summary>
		public void CallSqlGenerated() { if (SqlGenerated != null) SqlGenerated(this, EventArgs.Empty); }

		/// <summary>
		/// An explicit interface member, reached only through an IDataAccessAdapter reference. It
		/// builds text and never queries; table, max, sort and allowDuplicates are ignored, and a
		/// null filter fails at the Relations access.
		/// </summary>
		void IDataAccessAdapter.FetchTypedList(IEntityFields2 fields, DataTable table, IRelationPredicateBucket filter, int max, ISortExpression sort, bool allowDuplicates)
		{
			// Every column is qualified with the first field's containing object, which is also
			// the FROM source. For example, one CustomerId field on OrderEntity gives "SELECT
			// OrderEntity.CustomerId FROM OrderEntity", the text the first test expects.
			string from = fields[0].ContainingObjectName;
			string sql = "SELECT " + string.Join(", ", Enumerable.Range(0, fields.Count).Select(i => from + "." + fields[i].Name)) + " FROM " + from;
			// Each relation adds one JOIN built from its first PK/FK field pair only; the joined
			// table is whichever side is not the FROM object.
			for (int i = 0; i < filter.Relations.Count; i++)
			{
				IEntityRelation relation = (IEntityRelation)filter.Relations[i];
				IEntityFieldCore pk = relation.GetPKEntityFieldCore(0), fk = relation.GetFKEntityFieldCore(0);
				// Example: FROM CustomerEntity, PK CustomerEntity.Id, FK OrderEntity.CustomerId.
				// The PK side equals the FROM object, so the FK's table is joined, giving " JOIN
				// OrderEntity ON CustomerEntity.Id = OrderEntity.CustomerId".
				sql += " JOIN " + (pk.ContainingObjectName == from ? fk : pk).ContainingObjectName + " ON " + pk.ContainingObjectName + "." + pk.Name + " = " + fk.ContainingObjectName + "." + fk.Name;
			}
			_sqlCommands.Add(sql);
			Filters.Add(filter);
			CallSqlGenerated();
		}
	}
}

namespace TorleVio.Tests.Export
{
	[TestClass]
	public class ContrivanceTests
	{
		// G8
		[TestMethod]
		public void Extend_AddsPlaceholderWithContrivedKeyFromRecordedSql_KeptThroughSerialization()
		{
			var order = new OrderEntity { Reference = "R" };
			var generator = new SqlPreviewAdapter();
			var extender = new GraphExtender(generator);

			// Extending along order-to-customer records exactly one SELECT of the order's
			// CustomerId and attaches a placeholder customer whose contrived Id is that SQL text.
			extender.Extend(order, EntityRelations.OrderCustomer);

			var placeholder = (CustomerEntity)order.Customer;
			Assert.AreEqual("SELECT OrderEntity.CustomerId FROM OrderEntity", generator.SqlCommands.Single());
			Assert.AreEqual(generator.SqlCommands.Single(), placeholder.ContrivanceManager.ContrivedPk["Id"]);
			// The recorded filter singles out this order in memory: it matches it but not a fresh
			// order.
			Assert.IsTrue(InMemoryQuery.Matches(generator.Filters[0].PredicateExpression, order));
			Assert.IsFalse(InMemoryQuery.Matches(generator.Filters[0].PredicateExpression, new OrderEntity()));
			// A repeat Extend on the same relation keeps the same placeholder and records no
			// second SQL command.
			extender.Extend(order, EntityRelations.OrderCustomer);
			Assert.AreSame(placeholder, order.Customer);
			Assert.AreEqual(1, generator.SqlCommands.Count);
			// Extend rejects CustomerOrders applied to an order with ArgumentException.
			Assert.Throws<ArgumentException>(() => extender.Extend(order, EntityRelations.CustomerOrders));

			// The binary clone also copies the placeholder customer; its manager is a new object,
			// but its contrived key carries over.
			var copy = (OrderEntity)CloneHelper.CloneObjectBinary(order);
			IContrivanceManager copiedManager = ((CustomerEntity)copy.Customer).ContrivanceManager;
			Assert.AreNotSame(placeholder.ContrivanceManager, copiedManager);
			Assert.AreEqual(generator.SqlCommands.Single(), copiedManager.ContrivedPk["Id"]);
			order.ContrivanceManager = null;
			StringAssert.Contains(Assert.ThrowsExactly<Exception>(() => CloneHelper.CloneObjectBinary(order)).Message, "ContrivanceManager is null");
		}

		[TestMethod]
		public void ContrivanceManager_BucketAndFieldSqlReachTheRelatedEntity()
		{
			var customer = new Entities.EntityClasses.CustomerEntity { Name = "C" };
			var order = new Entities.EntityClasses.OrderEntity { Reference = "R", Customer = customer };
			new Entities.EntityClasses.OrderEntity { Reference = "R2", Customer = new Entities.EntityClasses.CustomerEntity { Name = "D" } };
			// In LLBLGen's SaveEntity the arguments are refetch false and recurse true, so the
			// related customer is saved with the order.
			new DataAccessAdapterBase().SaveEntity(order, false, true);
			var manager = new PreviewContrivanceManager();

			var customers = new EntityCollection<Entities.EntityClasses.CustomerEntity>(new EntityFactory<Entities.EntityClasses.CustomerEntity>());
			// Single() fails on zero or several rows, so the bucket must select exactly the
			// order's own customer.
			new DataAccessAdapterBase().FetchEntityCollection(customers, manager.ConstructPredicateBucketUsingRelation(order, EntityRelations.OrderCustomer), 0, null, null);
			Assert.AreEqual(customer.Id, customers.Single().Id);

			int marker = 0;
			// Field index 1 of the related customer is Name here. The result is a parenthesised
			// subquery that joins back to the order's table.
			string sql = manager.ConstructSqlForFieldUsingRelation(order, EntityRelations.OrderCustomer, 1).ToQueryText(ref marker, false);
			Assert.AreEqual("(SELECT CustomerEntity.Name FROM CustomerEntity JOIN OrderEntity ON CustomerEntity.Id = OrderEntity.CustomerId)", sql);
		}
	}
}
