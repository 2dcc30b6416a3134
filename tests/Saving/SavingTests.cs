/*
 * Checks how changes made through entity graphs and their helpers reach storage, on both the
 * adapter (IEntity2) and self-servicing templates. Most tests build a customer → order → line
 * chain with Family, make changes, save or commit, and then call Stored to see which rows a fresh
 * fetch by Id still finds. Other tests check delete commit ordering, nested relation paths, the
 * children, parent and calculated-field observers, and rollback through a delete tracker and
 * connection containers. GraphNote and GraphNoteFactory give a self-servicing note a graph slot,
 * and TotalledCustomer carries a calculated field for the updater test.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using SD.LLBLGen.Pro.ORMSupportClasses;
using TorleVio.Framework.LLBLGen;
using TorleVio.Framework.LLBLGen.Containers;
using TorleVio.Framework.LLBLGen.Graph;
using TorleVio.Framework.LLBLGen.Graph.NestedRelations;
using TorleVio.Framework.LLBLGen.Graphs;
using TorleVio.Framework.LLBLGen.old;
using TorleVio.Tests.Entities.EntityClasses;
using TorleVio.Tests.Entities.HelperClasses;
using TorleVio.Tests.Graphs;
using TorleVio.Tests.Support;

namespace TorleVio.Tests.Saving
{
	/// <summary>A self-servicing entity a graph can manage.</summary>
	[Serializable]
	public class GraphNote : NoteEntity, IGraphManagedEntity
	{
		/// <summary>
		/// Marked NonSerialized, so a serialized note does not carry its graph, and a deserialized
		/// one starts with a null graph.
		/// </summary>
		[NonSerialized] private ISilentEntityGraph _graph;
		public ISilentEntityGraph EntityGraph { get { return _graph; } set { _graph = value; } }
		public void BeginEdit() { }
		public void EndEdit() { }
		public void CancelEdit() { }
		/// <summary>
		/// The note hands out GraphNoteFactory, so instances the ORM creates through this factory
		/// are GraphNote as well.
		/// </summary>
		protected override IEntityFactory CreateEntityFactory() { return new GraphNoteFactory(); }
	}

	public class GraphNoteFactory : NoteFactory, IEntityFactory
	{
		/// <summary>
		/// Both Create members are explicit interface implementations, so a call through either
		/// interface builds a GraphNote rather than what NoteFactory would make.
		/// </summary>
		IEntity IEntityFactory.Create() { return new GraphNote(); }
		IEntityCore IEntityFactoryCore.Create() { return new GraphNote(); }
	}

	/// <summary>Its calculated field: the quantity of all its order lines.</summary>
	public class TotalledCustomer : CustomerEntity, IUpdateCalculatedFields
	{
		public int Total;
		/// <summary>
		/// Recomputed only when called. For example, one order with lines of quantity 2 and 3 gives
		/// Total = 5.
		/// </summary>
		public void UpdateCalculatedFields() { Total = Orders.Sum(o => o.OrderLines.Sum(l => l.Quantity)); }
	}

	[TestClass]
	public class SavingTests
	{
		/// <summary>
		/// Makes a blank instance of the same type and copies field 0 into "Id", which assumes the
		/// key is the first field. It then fetches through an adapter for IEntity2, or through
		/// Refetch for self-servicing entities, so true means a row with that key exists.
		/// </summary>
		private static bool Stored(IEntityCore entity)
		{
			IEntityCore probe = (IEntityCore)Activator.CreateInstance(entity.GetType());
			probe.SetNewFieldValue("Id", entity.GetCurrentFieldValue(0));
			return probe is IEntity2 ? new DataAccessAdapterBase().FetchEntity((IEntity2)probe, null) : ((EntityBase)probe).Refetch();
		}

		/// <summary>
		/// Links the entities through their navigators, so c.Orders holds o1 and o1.OrderLines
		/// holds l1 (quantity 2). Returning c lets callers cast it back to a subtype.
		/// </summary>
		private static CustomerEntity Family(CustomerEntity c, out OrderEntity o1, out OrderLineEntity l1)
		{
			o1 = new OrderEntity { Reference = "O1", Customer = c };
			l1 = new OrderLineEntity { Product = "L1", Quantity = 2, Order = o1 };
			return c;
		}

		/// <summary>G5: marks (one unmarked again, an Apply on the root between), saves to work, commits.</summary>
		[TestMethod]
		public void SaveToWork_StoreHoldsSavedAndNoneOfTheDeleted()
		{
			OrderEntity o1; OrderLineEntity l1;
			CustomerEntity c = Family(new CustomerEntity(), out o1, out l1);
			var o2 = new OrderEntity { Reference = "O2", Customer = c };
			var l2 = new OrderLineEntity { Product = "L2", Order = o2 };
			// Recursive save, so the orders and lines have stored rows before they are marked for
			// delete.
			new TestAdapter().SaveEntity(c, true, true);
			var manager = new GraphManager<GraphCache>(c);
			IEntityGraph root = manager.RootGraph;
			root.MarkForDelete(o2);
			root.MarkForDelete(l2);
			root.MarkForDelete(o1);
			// Unmarking o1 means it is saved, not deleted. l1 was never marked and stays too.
			root.UnMarkForDelete(o1);
			root.Apply();
			// Added after Apply but attached to o1, so it is still picked up by SaveToWork.
			var added = new OrderLineEntity { Product = "L3", Order = o1 };

			var work = new UnitOfWork2();
			manager.SaveToWork(work, true, true);
			work.Commit(new TestAdapter(), true);

			Assert.IsTrue(new IEntityCore[] { c, o1, l1, added }.All(Stored));
			Assert.IsFalse(Stored(o2) || Stored(l2));
			// Given o2 before l2, the line comes out first because it refers to the order it
			// belongs to.
			CollectionAssert.AreEqual(new IEntityCore[] { l2, o2 }, new DeleteCommitOrder().GetCommitOrder(new List<IEntityCore> { o2, l2 }).ToList());
			// A table that refers to itself does not wait for itself; its rows keep the given order.
			var top = new CategoryEntity();
			var sub = new CategoryEntity { Parent = top };
			CollectionAssert.AreEqual(new IEntityCore[] { sub, top }, new DeleteCommitOrder().GetCommitOrder(new List<IEntityCore> { sub, top }).ToList());
		}

		/// <summary>A delete marked in a child graph reaches the root on Apply, which drops the entity from its graph in memory.</summary>
		[TestMethod]
		public void SaveToWork_DeleteFromChildGraph()
		{
			OrderEntity o1; OrderLineEntity l1;
			CustomerEntity c = Family(new CustomerEntity(), out o1, out l1);
			new TestAdapter().SaveEntity(c, true, true);
			var manager = new GraphManager<GraphCache>(c);
			IEntityGraph child = manager.RootGraph.OpenChildGraph();
			var work = new UnitOfWorkContainer<UnitOfWork2>(new UnitOfWork2());
			// SaveToWork throws while a child graph is still open.
			Assert.ThrowsExactly<Exception>(() => manager.SaveToWork(work, true, true));

			// The line is reached through the child graph's root and detached from its order
			// before it is marked.
			OrderLineEntity line = ((CustomerEntity)child.RootEntity).Orders[0].OrderLines[0];
			line.Order = null;
			child.MarkForDelete(line);
			child.Close(GraphCloseMethod.Apply);
			// Closing with Apply carried the removal into the root graph's o1.
			Assert.AreEqual(0, o1.OrderLines.Count);
			manager.SaveToWork(work, true, true);
			work.Commit(new TestAdapter(), true);

			Assert.IsTrue(Stored(o1));
			Assert.IsFalse(Stored(l1));
		}

		/// <summary>G5 on the self-servicing template.</summary>
		[TestMethod]
		public void SaveToWork_SelfServicingUnitOfWork()
		{
			var keep = new GraphNote { Text = "keep" };
			var gone = new GraphNote { Text = "gone" };
			gone.Save();
			Assert.IsTrue(Stored(gone));
			var manager = new GraphManager<GraphCache>(keep);
			manager.RootGraph.MarkForDelete(gone);

			var work = new UnitOfWork();
			// keep was never saved and gone is marked, so one work unit holds an insert and a
			// delete.
			manager.SaveToWork(work, false, true);
			work.Commit(new Transaction(IsolationLevel.ReadCommitted, "G5"), true);

			Assert.IsTrue(Stored(keep));
			Assert.IsFalse(Stored(gone));
		}

		[TestMethod]
		public void NestedRelations_AddBuildsThePath()
		{
			var deletes = new NestedCascadeDeletes();
			NestedCascadeDelete orders = deletes.Add(EntityRelations.CustomerOrders);
			// Passing false turns off FetchBeforeDelete; the one-argument Add gives true, as
			// asserted next.
			NestedCascadeDelete lines = orders.SubPath.Add(EntityRelations.OrderOrderLines, false);
			Assert.IsTrue(orders.FetchBeforeDelete && !lines.FetchBeforeDelete);
			Assert.AreSame(EntityRelations.OrderOrderLines, orders.SubPath.Single().Relation);
			Assert.AreEqual(0, lines.SubPath.Count);

			var locks = new NestedLocks();
			NestedLock orderLock = locks.Add(EntityRelations.CustomerOrders);
			Assert.AreSame(EntityRelations.CustomerOrders, locks.Single().Relation);
			// A lock's sub-path is itself a NestedLocks, so lock paths nest in the same type as
			// cascade-delete paths.
			Assert.IsInstanceOfType<NestedLocks>(((INestedRelation)orderLock).SubPath);
		}

		/// <summary>G9: changes below the root are raised until the entity leaves or observing stops; a parent observer sees a parent set.</summary>
		[TestMethod]
		public void ChildrenObserver_RaisesChangesBelowTheRoot()
		{
			OrderEntity o1; OrderLineEntity l1;
			CustomerEntity c = Family(new CustomerEntity(), out o1, out l1);
			var seen = new List<string>();
			var observer = new ChildrenObserver(c);
			observer.ChildPropertyChanged += (e, args, parent) => seen.Add(args.PropertyName);
			observer.ChildCollectionEntityAdded += (e, child, parent) => seen.Add("added");
			observer.ChildCollectionEntityRemoved += (e, child, parent) => seen.Add("removed");
			observer.StartObserving();

			// Not raised: only changes below the root are observed.
			c.Name = "root";
			l1.Quantity = 5;
			var l2 = new OrderLineEntity();
			o1.OrderLines.Add(l2);
			o1.OrderLines.Remove(l1);
			// Not raised, because l1 left the observed tree on the Remove above. l2's change next
			// is raised.
			l1.Quantity = 6;
			l2.Product = "P";
			observer.StopObserving();
			o1.Reference = "after";
			l2.Product = "after";

			// OrderId and Order are filtered out because attaching and detaching lines also raises
			// them.
			CollectionAssert.AreEqual(new[] { "Quantity", "added", "removed", "Product" }, seen.Where(s => s != "OrderId" && s != "Order").ToList());

			var o = new OrderEntity();
			var parents = new List<string>();
			var parentObserver = new ParentObserver(o, EntityRelations.OrderCustomer);
			parentObserver.ParentChanged += e => parents.Add("changed " + e.ParentChangedMethod + " " + (e.NewParent == null ? "none" : (e.NewParent == c).ToString()));
			parentObserver.ParentLoaded += e => parents.Add("loaded");
			// Setting the navigator raises "changed ByID True" and then "loaded".
			o.Customer = c;
			// A key set directly drops the navigator before the key's change is raised.
			o.CustomerId = Guid.NewGuid();
			// The key set gives "changed ByID none" (navigator dropped) and then a second
			// "loaded".
			CollectionAssert.AreEqual(new[] { "changed ByID True", "loaded", "changed ByID none", "loaded" }, parents);
		}

		/// <summary>G9: the updater refreshes the ancestors' calculated fields when a value below them changes.</summary>
		[TestMethod]
		public void CalculatedFieldsUpdater_RefreshesParents()
		{
			OrderEntity o1; OrderLineEntity l1;
			var c = (TotalledCustomer)Family(new TotalledCustomer(), out o1, out l1);
			var updater = new CalculatedFieldsUpdater(c);
			// The single line goes from 2 to 5, so Total becomes 5 without any explicit call.
			// Constructing the updater is enough to hook it up.
			l1.Quantity = 5;
			Assert.AreEqual(5, c.Total);
		}

		/// <summary>G9: removed entities are deleted in the transaction given, so rolling it back keeps them.</summary>
		[TestMethod]
		public void DeleteTracker_DeletesThroughTheGivenTransaction()
		{
			var first = new NoteCollection();
			var second = new NoteCollection();
			var a = new NoteEntity { Text = "a" };
			var b = new NoteEntity { Text = "b" };
			a.Save();
			b.Save();
			first.Add(a);
			second.Add(b);
			// The tracker watches both collections, so each Remove below records a pending delete.
			var tracker = new DeleteTracker();
			tracker.Add(first);
			tracker.Add(second);
			first.Remove(a);
			second.Remove(b);

			var transaction = new Transaction(IsolationLevel.ReadCommitted, "G9");
			// After SaveWith, the rows are gone and the tracker's pending list is empty. The
			// rollback then brings both rows back.
			tracker.SaveWith(transaction);
			Assert.IsFalse(Stored(a) || Stored(b) || tracker.ContainsDeletedObjects);
			transaction.Rollback();
			Assert.IsTrue(Stored(a) && Stored(b));
		}

		/// <summary>G9: disposing the container disposes what it holds, undoing uncommitted work.</summary>
		[TestMethod]
		public void DataConnectionContainer_DisposeEndsTheConnection()
		{
			var transaction = new Transaction(IsolationLevel.ReadCommitted, "G9");
			var note = new NoteEntity();
			transaction.Add(note);
			note.Save();
			// The note's save is uncommitted, so disposing undoes it.
			new DataConnectionContainer(transaction).Dispose();

			var adapter = new TestAdapter();
			adapter.StartTransaction(IsolationLevel.ReadCommitted, "G9");
			var customer = new CustomerEntity();
			adapter.SaveEntity(customer, false, false);
			// The same holds for an adapter with an open transaction: the customer's save is
			// undone.
			new DataConnectionContainer(adapter).Dispose();

			Assert.IsFalse(Stored(note) || Stored(customer));
		}
	}
}
