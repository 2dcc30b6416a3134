/*
 * Tests GraphHistory on an entity graph of a customer, its orders and their lines. A restore point
 * starts recording each field, parent, child-list and delete change made afterwards, and Rollback
 * reverses them. The first test rolls back the newest version and checks the events for the new
 * version, each recorded difference and the reversed actions. The second rolls back to an earlier
 * version past a later restore point and checks that a foreign-key change and a property with no
 * backing field are both undone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using TorleVio.Framework.LLBLGen;
using TorleVio.Framework.LLBLGen.Graphs;
using TorleVio.Tests.Entities.EntityClasses;

namespace TorleVio.Tests.History
{
	/// <summary>An order with an in-memory property (no field) that raises PropertyChanged.</summary>
	[Serializable]
	public class NotedOrder : OrderEntity
	{
		/// <summary>
		/// Held outside the entity fields; the only notice this class gives of a change is the
		/// PropertyChanged raised in the setter.
		/// </summary>
		private string _note;
		public NotedOrder() { }
		protected NotedOrder(SerializationInfo info, StreamingContext context) : base(info, context) { }
		public string Note { get { return _note; } set { _note = value; OnPropertyChanged("Note"); } }
	}

	[TestClass]
	public class GraphHistoryTests
	{
		[TestMethod]
		public void RollbackUndoesFieldParentChildAndDeleteChangesSinceTheRestorePoint()
		{
			var customer = new CustomerEntity { Name = "C" };
			var order1 = new OrderEntity { Reference = "O1", Customer = customer };
			var order2 = new OrderEntity { Reference = "O2", Customer = customer };
			var line1 = new OrderLineEntity { Product = "P1", Quantity = 1, Order = order1 };
			var line2 = new OrderLineEntity { Product = "P2", Quantity = 2, Order = order1 };
			// The graph is built from the customer after the orders and lines have been linked to
			// it.
			var graph = new EntityGraph<TorleVio.Tests.Graphs.GraphCache>(customer);
			GraphHistory history = graph.GraphHistory;
			var added = new List<IEntityGraphAction>();
			GraphHistoryVersionChangedArgs versionChanged = null;
			GraphHistoryRolledBackChangedArgs rolledBack = null;
			history.AddedDifference += (s, e) => added.Add(e.GraphAction);
			history.VersionChanged += (s, e) => versionChanged = e;
			history.RolledBack += (s, e) => rolledBack = e;

			// The events fire while the restore point is made, and the previous version they
			// report is the last entry of History.
			GraphHistoryVersion version = history.CreateRestorePoint();
			Assert.AreSame(version, versionChanged.newVersion);
			Assert.AreSame(history.History.Last(), versionChanged.previousVersion);

			customer.Name = "C2";
			line1.Quantity = 5;
			// Reassigning Order moves line1 from order1's lines to order2's, and this must be
			// recorded as a parent change.
			line1.Order = order2;
			order1.OrderLines.Remove(line2);
			var line3 = new OrderLineEntity { Product = "P3" };
			order2.OrderLines.Add(line3);
			graph.MarkForDelete(order1);
			// The AddedDifference events must match the version's differences in number and order.
			CollectionAssert.AreEqual(added, version.Differences);
			Assert.IsTrue(added.OfType<GraphActionParentChangedArgs>().Any() && added.OfType<GraphActionDeleteChangeArgs>().Any());
			int recorded = version.Differences.Count;

			// Without an argument Rollback reverses the newest version, so every change since the
			// restore point is undone, the pending delete and the line added to order2 included.
			history.Rollback();

			Assert.AreEqual("C", customer.Name);
			Assert.AreEqual(1, line1.Quantity);
			CollectionAssert.AreEquivalent(new[] { line1, line2 }, order1.OrderLines.ToList());
			Assert.AreSame(order1, line2.Order);
			Assert.AreEqual(0, order2.OrderLines.Count);
			Assert.IsNull(line3.Order);
			Assert.AreEqual(0, graph.GetEntitiesToDelete().Count);
			// Each recorded difference is reversed once.
			Assert.AreEqual(recorded, rolledBack.ReversedActions.Count);
		}

		[TestMethod]
		public void RollbackOfAnEarlierVersionRestoresForeignKeyAndInMemoryProperty()
		{
			Guid customerA = Guid.NewGuid();
			var order = new NotedOrder { Reference = "R", CustomerId = customerA, Note = "n1" };
			var graph = new EntityGraph<TorleVio.Tests.Graphs.GraphCache>(order);
			GraphHistory history = graph.GraphHistory;
			// This change falls before the restore point, so the rollback keeps n1b.
			order.Note = "n1b";
			GraphHistoryVersion version = history.CreateRestorePoint();
			order.CustomerId = Guid.NewGuid();
			order.Note = "n2";
			order.Reference = "R2";
			// Setting CustomerId directly is recorded first, as a parent change made through the
			// key value (ByID).
			Assert.AreEqual(LLBLGenCommon.EntityDataSourceSpecification.ByID, ((GraphActionParentChangedArgs)version.Differences[0]).ChangeMethod);
			// A newer restore point starts another version, so the change to R3 is recorded there.
			history.CreateRestorePoint();
			order.Reference = "R3";

			// Rolling back the earlier version also undoes the newer one, so Reference returns to
			// R rather than R2.
			history.Rollback(version);

			Assert.AreEqual(customerA, order.CustomerId);
			Assert.AreEqual("n1b", order.Note);
			Assert.AreEqual("R", order.Reference);
		}
	}
}
