/*
 * Tests GraphMerger applying the differences that GraphDiffAnalyzer finds between a
 * SilentEntityGraph and a revised clone of it. Each test edits only the clone, analyzes the pair,
 * merges, and then checks that the original's own entity objects hold the revised state and that
 * GraphsEqual reports the two graphs equal. Merge events report each field, child, parent and
 * delete step in the order it is applied. Cancelling the whole merge leaves the original as it
 * was, while cancelling a single step makes Merge throw.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using TorleVio.Framework.LLBLGen.Graph;
using TorleVio.Framework.LLBLGen.Graphs;
using TorleVio.Tests.Entities.EntityClasses;

namespace TorleVio.Tests.History
{
	[TestClass]
	public class GraphMergerTests
	{
		[TestMethod]
		public void MergeAppliesTheDifferencesOfARevisedCopy()
		{
			var customer = new CustomerEntity { Name = "C" };
			var order1 = new OrderEntity { Reference = "O1", Customer = customer };
			var order2 = new OrderEntity { Reference = "O2", Customer = customer };
			var line1 = new OrderLineEntity { Product = "P1", Quantity = 1, Order = order1 };
			var line2 = new OrderLineEntity { Product = "P2", Quantity = 2, Order = order1 };
			var original = new SilentEntityGraph(customer);
			// The clone holds separate entity objects; all edits below touch only the clone.
			ISilentEntityGraph revised = original.Clone();
			var revisedCustomer = (CustomerEntity)revised.RootEntity;
			OrderEntity revisedOrder1 = revisedCustomer.Orders[0], revisedOrder2 = revisedCustomer.Orders[1];
			revisedCustomer.Name = "C2";
			revisedOrder2.Reference = "O2b";
			// Index 0 is P1 here; moving it to order2 shifts P2 into index 0, which the next lines
			// read.
			revisedOrder1.OrderLines[0].Order = revisedOrder2;
			revisedOrder2.OrderLines.Add(new OrderLineEntity { Product = "P3" });
			OrderLineEntity revisedLine2 = revisedOrder1.OrderLines[0];
			revisedOrder1.OrderLines.Remove(revisedLine2);
			// P2 is both removed from its order and marked for delete in the revised graph.
			revised.MarkForDelete(revisedLine2);

			var diff = new GraphDiffAnalyzer(original, revised);
			// The two field differences are the customer's Name and order2's Reference, as the
			// merge events below confirm.
			Assert.AreEqual(2, diff.FieldDifferences.Count);
			// order2 gains P1 and P3 while order1 loses P1 and P2; both dictionaries are keyed by
			// the original orders' ObjectID.
			Assert.AreEqual(2, diff.ChildEntitiesAdded[order2.ObjectID].Count);
			Assert.AreEqual(2, diff.ChildEntitiesRemoved[order1.ObjectID].Count);
			Assert.AreEqual(1, diff.DeletesChanged.Count);
			Assert.IsFalse(GraphMerger.GraphsEqual(original, revised));

			var merger = new GraphMerger();
			string seen = "";
			merger.MergingField += (o, r, of, rf, e) => seen += "F" + rf.Name;
			merger.MergingChildAdded += (o, r, oc, rc, rel, child, e) => seen += "A" + ((OrderLineEntity)child).Product;
			merger.MergingChildRemoved += (o, r, oc, rc, rel, child, e) => seen += "R" + ((OrderLineEntity)child).Product;
			merger.MergingDelete += (o, action, e) => seen += "D" + ((OrderLineEntity)o).Product;
			merger.MergeComplete += (s, e) => seen += "!";
			merger.Merge(diff);

			// The events come in this order: Name, then order1's removals, then Reference, then
			// order2's additions, then the delete, and last the completion mark.
			Assert.AreEqual("FNameRP1RP2FReferenceAP1AP3DP2!", seen);
			Assert.AreEqual("C2", customer.Name);
			Assert.AreEqual("O2b", order2.Reference);
			Assert.AreEqual(0, order1.OrderLines.Count);
			CollectionAssert.AreEqual(new[] { "P1", "P3" }, order2.OrderLines.Select(l => l.Product).ToArray());
			// The line now in order2 is the original line1 object, not one taken over from the
			// revised graph.
			Assert.AreSame(line1, order2.OrderLines[0]);
			// The delete is applied to the original graph and names line2 by its ObjectID.
			Assert.AreEqual(line2.ObjectID, original.GetEntitiesToDelete().Single().ObjectID);
			Assert.IsTrue(GraphMerger.GraphsEqual(original, revised));
		}

		[TestMethod]
		public void MergeKeepsTheFieldChangeOfAChildMovedToAnotherParent()
		{
			var customer = new CustomerEntity { Name = "C" };
			var order1 = new OrderEntity { Reference = "A-1", Customer = customer };
			var order2 = new OrderEntity { Reference = "A-2", Customer = customer };
			var line = new OrderLineEntity { Product = "P", Quantity = 4, Order = order2 };
			var original = new SilentEntityGraph(customer);
			ISilentEntityGraph revised = original.Clone();
			var revisedOrders = ((CustomerEntity)revised.RootEntity).Orders;
			OrderLineEntity revisedLine = revisedOrders[1].OrderLines[0];
			revisedLine.Order = revisedOrders[0];
			// The line both changes parent and has a field changed, and the merge must keep both
			// changes.
			revisedLine.Quantity = 40;

			new GraphMerger().Merge(new GraphDiffAnalyzer(original, revised));

			Assert.AreSame(order1, line.Order);
			Assert.AreEqual(40, line.Quantity);
			Assert.IsTrue(GraphMerger.GraphsEqual(original, revised));
		}

		/// <summary>A line whose revised copy has moved to the other order of its customer.</summary>
		private static GraphDiffAnalyzer MovedLine(out OrderLineEntity line, out OrderEntity order2)
		{
			var customer = new CustomerEntity { Name = "C" };
			var order1 = new OrderEntity { Reference = "O1", Customer = customer };
			order2 = new OrderEntity { Reference = "O2", Customer = customer };
			line = new OrderLineEntity { Product = "P1", Order = order1 };
			// The graph is built from the line, and the orders and customer are reached through
			// it, so the clone finds the second order through Customer.Orders[1].
			var original = new SilentEntityGraph(line);
			ISilentEntityGraph revised = original.Clone();
			var revisedLine = (OrderLineEntity)revised.RootEntity;
			revisedLine.Order = revisedLine.Order.Customer.Orders[1];
			return new GraphDiffAnalyzer(original, revised);
		}

		[TestMethod]
		public void ParentChangeMergesOnlyWhenNotCancelledNorFireEventsOnly()
		{
			OrderLineEntity line;
			OrderEntity order2;
			// FireEventsOnly raises the events without changing the graph: the parent event
			// reports O2 replacing O1, yet the line stays on O1.
			var merger = new GraphMerger { FireEventsOnly = true };
			string seen = "";
			merger.MergingParent += (o, r, rel, newParent, oldParent, e) => seen += ((OrderEntity)newParent).Reference + "<" + ((OrderEntity)oldParent).Reference;
			merger.MergeComplete += (s, e) => seen += "!";
			merger.Merge(MovedLine(out line, out order2), false);
			Assert.AreEqual("O2<O1!", seen);
			Assert.AreEqual("O1", line.Order.Reference);

			merger = new GraphMerger();
			// Cancelling the overall Merging event stops the merge before any step, so
			// MergeComplete must not fire.
			merger.Merging += (s, e) => ((CancelEventArgs)e).Cancel = true;
			merger.MergeComplete += (s, e) => Assert.Fail();
			merger.Merge(MovedLine(out line, out order2));
			Assert.AreEqual("O1", line.Order.Reference);

			merger = new GraphMerger();
			// Cancelling only the parent step leaves the graphs unequal, and Merge throws with
			// this message.
			merger.MergingParent += (o, r, rel, newParent, oldParent, e) => e.Cancel = true;
			GraphDiffAnalyzer diff = MovedLine(out line, out order2);
			Assert.AreEqual("Merging Failed - Graphs are not Equal!  Did you cancel some Differences from Merging?", Assert.Throws<Exception>(() => merger.Merge(diff)).Message);

			diff = MovedLine(out line, out order2);
			new GraphMerger().Merge(diff);
			Assert.AreSame(order2, line.Order);
			// A plain merge moves the line, and its OrderId follows order2's Id.
			Assert.AreEqual(order2.Id, line.OrderId);
			Assert.IsTrue(GraphMerger.GraphsEqual(diff.OriginalGraph, diff.RevisedGraph));
		}
	}
}
