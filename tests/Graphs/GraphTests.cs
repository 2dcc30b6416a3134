/*
 * Tests nested edit graphs from GraphManager, using a customer with orders and order lines and
 * GraphCache as the savepoint store. A child graph works on its own copy of the parent graph's
 * root or of one entity. Apply merges field, parent/child and delete edits into the parent, while
 * Cancel discards them and stops listening to the copies. Other tests cover first-write-wins
 * conflicts, merge points that attach a new entity, GraphObserver events, foreign keys set by ID,
 * and refused opens and closes.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using TorleVio.Framework.LLBLGen;
using TorleVio.Framework.LLBLGen.Graph;
using TorleVio.Framework.LLBLGen.Graphs;
using TorleVio.Tests.Entities.EntityClasses;
using TorleVio.Tests.Entities.HelperClasses;

namespace TorleVio.Tests.Graphs
{
	[TestClass]
	public class GraphTests
	{
		// C: O1 (L1, L2), O2 (L3), O3
		private static CustomerEntity Build()
		{
			CustomerEntity customer = new CustomerEntity { Name = "C" };
			OrderEntity o1 = new OrderEntity { Reference = "O1", Customer = customer };
			OrderEntity o2 = new OrderEntity { Reference = "O2", Customer = customer };
			new OrderEntity { Reference = "O3", Customer = customer };
			new OrderLineEntity { Product = "L1", Quantity = 1, Order = o1 };
			new OrderLineEntity { Product = "L2", Quantity = 2, Order = o1 };
			new OrderLineEntity { Product = "L3", Quantity = 3, Order = o2 };
			return customer;
		}

		/// <summary>
		/// Formats "Product:Quantity" in collection order, so asserts check both content and order.
		/// </summary>
		private static string Lines(OrderEntity order)
		{
			return string.Join(",", order.OrderLines.Select(l => l.Product + ":" + l.Quantity));
		}

		/// <summary>
		/// Any entity that is neither customer nor order is cast to a line, and anything else
		/// throws.
		/// </summary>
		private static string Name(IGraphManagedEntity entity)
		{
			if (entity is CustomerEntity) return ((CustomerEntity)entity).Name;
			if (entity is OrderEntity) return ((OrderEntity)entity).Reference;
			return ((OrderLineEntity)entity).Product;
		}

		[TestMethod]
		public void G1_NestedChildGraphs_ApplyFieldParentChildAndDeleteEditsUpwards()
		{
			CustomerEntity customer = Build();
			OrderEntity o1 = customer.Orders[0], o2 = customer.Orders[1], o3 = customer.Orders[2];
			IEntityGraph root = new GraphManager<GraphCache>(customer).RootGraph;
			int rootChanges = 0;
			root.GraphChanged += (s, e) => rootChanges++;

			// With no argument the child copies the whole root, so aCustomer is a copy, not
			// customer.
			IEntityGraph a = root.OpenChildGraph();
			CustomerEntity aCustomer = (CustomerEntity)a.RootEntity;
			IEntityGraph b = a.OpenChildGraph(aCustomer.Orders[0]);
			OrderEntity bO1 = (OrderEntity)b.RootEntity;
			bO1.OrderLines[0].Quantity = 10;
			// This moves L2 from O1 to O2 within b's copies.
			bO1.OrderLines[1].Order = bO1.Customer.Orders[1];
			bO1.OrderLines.Add(new OrderLineEntity { Product = "N", Quantity = 4 });
			Assert.IsTrue(b.IsDirtyDuringThisGraph);
			// Applying b updates only a: a's first order gets L1:10,N:4, and L2 is appended after
			// L3. The root's o1 and the root's GraphChanged are untouched.
			b.Close(GraphCloseMethod.Apply);

			Assert.AreEqual("L1:10,N:4", Lines(aCustomer.Orders[0]));
			Assert.AreEqual("L3:3,L2:2", Lines(aCustomer.Orders[1]));
			Assert.AreEqual("L1:1,L2:2", Lines(o1));
			Assert.AreEqual(0, rootChanges);

			int deleteEvents = 0;
			a.EntityDeleteChanged += (s, e) => deleteEvents++;
			aCustomer.Name = "C2";
			aCustomer.Orders[1].OrderLines.RemoveAt(0);
			OrderEntity aO3 = aCustomer.Orders[2];
			// Removing the order from the collection and then marking it raises
			// EntityDeleteChanged once.
			aCustomer.Orders.Remove(aO3);
			a.MarkForDelete(aO3);
			Assert.AreEqual(1, deleteEvents);
			// Applying a updates the root's own objects in place, drops o3 from Orders, queues it
			// for delete and leaves the root with no child graphs.
			a.Close(GraphCloseMethod.Apply);

			Assert.AreEqual("C2", customer.Name);
			Assert.AreEqual("L1:10,N:4", Lines(o1));
			Assert.AreEqual("L2:2", Lines(o2));
			CollectionAssert.AreEqual(new[] { o1, o2 }, customer.Orders.ToArray());
			Assert.AreEqual(o3.ObjectID, root.GetEntitiesToDelete().Single().ObjectID);
			Assert.IsTrue(root.IsDirtyDuringThisGraph);
			Assert.IsTrue(rootChanges > 0);
			Assert.AreEqual(0, root.ChildGraphs.Count);
		}

		[TestMethod]
		public void G1_CancelledChild_LeavesParentUnchanged_AndStopsListening()
		{
			CustomerEntity customer = Build();
			OrderEntity o1 = customer.Orders[0];
			IEntityGraph root = new GraphManager<GraphCache>(customer).RootGraph;
			int rootChanges = 0;
			root.GraphChanged += (s, e) => rootChanges++;

			// The child is opened on o1 only; its copy still reaches a customer through
			// aO1.Customer.
			IEntityGraph a = root.OpenChildGraph(o1);
			OrderEntity aO1 = (OrderEntity)a.RootEntity;
			IEntityGraph b = a.OpenChildGraph();
			((OrderEntity)b.RootEntity).Reference = "B";
			b.Close(GraphCloseMethod.Apply);
			Assert.AreEqual("B", aO1.Reference);
			int childChanges = 0;
			a.GraphChanged += (s, e) => childChanges++;
			aO1.OrderLines.RemoveAt(0);
			aO1.Customer.Name = "X";
			aO1.Customer.Orders.Add(new OrderEntity { Reference = "O4" });
			// Cancel discards all of a's edits, including what b applied into it, and the root
			// stays clean and silent.
			a.Close(GraphCloseMethod.Cancel);

			Assert.AreEqual("O1", o1.Reference);
			Assert.AreEqual("C", customer.Name);
			Assert.AreEqual("L1:1,L2:2", Lines(o1));
			Assert.AreEqual(3, customer.Orders.Count);
			Assert.IsFalse(root.IsDirtyDuringThisGraph);
			Assert.AreEqual(0, rootChanges);
			childChanges = 0;
			// After Cancel, edits to a's former copies no longer raise a's GraphChanged.
			aO1.Reference = "late";
			aO1.OrderLines.Add(new OrderLineEntity());
			Assert.AreEqual(0, childChanges);
		}

		[TestMethod]
		public void G1_FirstWriteWins_KeepsTheParentsOwnChange_AndAMovedLinesEdit()
		{
			CustomerEntity customer = Build();
			IEntityGraph root = new GraphManager<GraphCache>(customer, GraphConcurrencyMode.AllowConflictsFirstWriteWins).RootGraph;
			IEntityGraph child = root.OpenChildGraph();
			CustomerEntity childCustomer = (CustomerEntity)child.RootEntity;
			childCustomer.Orders[1].Reference = "F-2";
			OrderLineEntity moved = childCustomer.Orders[0].OrderLines[1];
			moved.Order = childCustomer.Orders[1];
			moved.Quantity = 40;
			// The parent edits Name while the child is open and the child leaves it alone. In this
			// mode the parent's value survives Apply next to the child's edits.
			customer.Name = "Acme First";
			child.Close(GraphCloseMethod.Apply);

			Assert.AreEqual("Acme First", customer.Name);
			Assert.AreEqual("F-2", customer.Orders[1].Reference);
			Assert.AreEqual("L1:1", Lines(customer.Orders[0]));
			// The moved line ends under O2 with its new quantity: "L3:3,L2:40".
			Assert.AreEqual("L3:3,L2:40", Lines(customer.Orders[1]));
		}

		[TestMethod]
		public void G1_MergePoint_AttachesNewEntity_AndEachApplyTakesANewStartGraph()
		{
			CustomerEntity customer = Build();
			IEntityGraph root = new GraphManager<GraphCache>(customer).RootGraph;
			OrderEntity order = new OrderEntity { Reference = "new" };
			new OrderLineEntity { Product = "NL", Quantity = 1, Order = order };
			// The merge point names the customer and relation that the new order will be attached
			// through; the order is not yet in customer.Orders.
			IEntityGraph m = root.OpenChildGraph(new GraphMergePointArgs(customer, EntityRelations.CustomerOrders), order);
			Assert.AreEqual("new", ((OrderEntity)m.StartGraph.RootEntity).Reference);
			order.Reference = "first";
			// Apply attaches the order (four orders) and takes a new StartGraph. The still-open
			// graph is then clean, and its snapshot holds "first".
			m.Apply();

			Assert.AreSame(customer, order.Customer);
			Assert.AreEqual(4, customer.Orders.Count);
			Assert.AreEqual("first", ((OrderEntity)m.StartGraph.RootEntity).Reference);
			Assert.IsFalse(m.IsDirtyDuringThisGraph);
			string seen = null;
			// After the merge, the root's observer also sees the new order's lines.
			root.GraphObserver.FieldChanged += (s, e) => seen = Name(e.Entity) + "." + e.FieldName;
			order.OrderLines[0].Quantity = 5;
			Assert.AreEqual("NL.Quantity", seen);
			m.Close(GraphCloseMethod.Apply);
			order.OrderLines.Add(new OrderLineEntity { Product = "late" });
			// A line added after Close still counts as a descendant of the customer through the
			// order.
			Assert.IsTrue(root.isChildOf(customer, order.OrderLines[1]));
		}

		[TestMethod]
		public void G2_GraphObserver_ReportsEachChangeOfEveryEntity()
		{
			CustomerEntity customer = Build();
			OrderEntity o1 = customer.Orders[0], o2 = customer.Orders[1];
			IEntityGraph root = new GraphManager<GraphCache>(customer).RootGraph;
			GraphObserver observer = root.GraphObserver;
			List<string> log = new List<string>();
			observer.FieldChanged += (s, e) => log.Add("field " + Name(e.Entity) + "." + e.FieldName + " " + e.OldValue + ">" + e.NewValue);
			// Only parent changes made by entity are logged here.
			observer.ParentChanged += (s, e) => { if (e.ChangeMethod == LLBLGenCommon.EntityDataSourceSpecification.ByEntity) log.Add("parent " + Name(e.StartEntity) + " " + Name(e.OldEndEntity) + ">" + Name(e.EndEntity)); };
			observer.ChildAdded += (s, e) => log.Add("added " + Name(e.StartEntity) + "+" + Name(e.EndEntity));
			observer.ChildRemoved += (s, e) => log.Add("removed " + Name(e.StartEntity) + "-" + Name(e.EndEntity));
			observer.GraphSizeExpanded += (s, e) => log.Add("expanded " + Name(e.Entity));
			observer.GraphSizeContracted += (s, e) => log.Add("contracted " + Name(e.Entity));

			OrderLineEntity l1 = o1.OrderLines[0];
			l1.Quantity = 7;
			l1.Order = o2;
			OrderEntity o4 = new OrderEntity { Reference = "O4" };
			OrderLineEntity l9 = new OrderLineEntity { Product = "L9", Quantity = 1, Order = o4 };
			customer.Orders.Add(o4);
			l9.Quantity = 9;
			observer.RemoveFromObserver(o2);
			o2.OrderLines.Add(new OrderLineEntity { Product = "L0" });

			// Reassigning a line's order gives removed, then parent, then added. Adding O4 expands
			// the graph by O4 and its line L9 before the add is logged. After RemoveFromObserver
			// only "contracted O2" appears, and later changes under O2 are not logged.
			CollectionAssert.AreEqual(new[] { "field L1.Quantity 1>7", "removed O1-L1", "parent L1 O1>O2", "added O2+L1",
				"expanded O4", "expanded L9", "added C+O4", "field L9.Quantity 1>9", "contracted O2" }, log);
			Assert.IsTrue(root.IsDirtyDuringThisGraph);
			Assert.IsTrue(root.isChildOf(customer, l9));
			Assert.IsTrue(root.isParentOf(l9, customer));
			Assert.IsFalse(root.isChildOf(o1, l9));
		}

		[TestMethod]
		public void G2_ForeignKeySetDirectly_ReportsTheKeysOldAndNewValue()
		{
			CustomerEntity customer = Build();
			OrderLineEntity line = customer.Orders[1].OrderLines[0];
			GraphObserver observer = new GraphManager<GraphCache>(customer).RootGraph.GraphObserver;
			GraphActionParentChangedArgs byId = null;
			observer.ParentChanged += (s, e) => { if (e.ChangeMethod == LLBLGenCommon.EntityDataSourceSpecification.ByID) byId = e; };
			// Setting the foreign key directly raises a ByID parent change that carries the old
			// and new key values.
			line.OrderId = customer.Orders[0].Id;

			Assert.AreEqual(customer.Orders[1].Id, byId.OldForeignKey.CurrentValue);
			Assert.AreEqual(customer.Orders[0].Id, byId.ForeignKey.CurrentValue);
		}

		[TestMethod]
		public void Graph_RefusesToCloseWithOpenChild_AndChildOnForeignOrMismatchedRoot()
		{
			CustomerEntity customer = Build();
			IEntityGraph root = new GraphManager<GraphCache>(customer).RootGraph;
			IEntityGraph a = root.OpenChildGraph();
			a.OpenChildGraph();
			// A graph cannot be closed while one of its children is open.
			Assert.Throws<System.Exception>(() => a.Close(GraphCloseMethod.Apply));
			// An entity outside the root's graph cannot start a child graph.
			Assert.Throws<System.Exception>(() => root.OpenChildGraph(new OrderEntity()));
			// A merge point for CustomerOrders refuses an order line as the new entity.
			Assert.Throws<System.Exception>(() => root.OpenChildGraph(new GraphMergePointArgs(customer, EntityRelations.CustomerOrders), new OrderLineEntity()));
		}
	}
}
