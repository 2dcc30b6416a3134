/*
 * Tests two cloning paths on the customer, order and order-line family:
 * CloneManager.CloneEntityAsNew, reached through a local wrapper, and EntityHelper.CloneEntity.
 * The first test builds a customer with two orders and one line and expects an EntityAndChildren
 * clone to get a new Id and the same values, with new child entities linked to the clone. A
 * RelationFilter deny or allow entry decides whether order lines follow, and SingleEntityOnly
 * copies no children. The second test expects CloneEntity to keep the Id and values while the copy
 * has fields of its own.
 */
using System;
using System.Linq;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using TorleVio.Framework.LLBLGen;
using TorleVio.Framework.LLBLGen.Helpers;
using TorleVio.Tests.Entities.EntityClasses;
using TorleVio.Tests.Entities.HelperClasses;

namespace TorleVio.Tests.Export
{
	[TestClass]
	public class CloneTests
	{
		/// <summary>CloneManager is internal (visible to the tests) and nothing in the library creates it.</summary>
		private static T CloneEntityAsNew<T>(T entity, CloneHelper.CloneNewEntityLevel level, RelationFilter filter) where T : SD.LLBLGen.Pro.ORMSupportClasses.IEntityCore
		{
			// Every call here passes false as the fourth argument, so all cases run with that
			// setting.
			return new CloneManager().CloneEntityAsNew<T>(entity, level, false, filter);
		}

		// G7
		[TestMethod]
		public void CloneEntityAsNew_CopiesValuesAndChildrenAsNewEntities_AsTheFilterAllows()
		{
			var customer = new CustomerEntity { Name = "C" };
			// Setting Customer and Order links each entity into its parent's collection.
			var o1 = new OrderEntity { Reference = "O1", Customer = customer };
			new OrderEntity { Reference = "O2", Customer = customer };
			new OrderLineEntity { Product = "P1", Quantity = 3, Order = o1 };

			CustomerEntity clone = CloneEntityAsNew(customer, CloneHelper.CloneNewEntityLevel.EntityAndChildren, null);

			Assert.AreNotEqual(customer.Id, clone.Id);
			Assert.AreEqual("C", clone.Name);
			Assert.IsTrue(clone.IsNew);
			CollectionAssert.AreEquivalent(new[] { "O1", "O2" }, clone.Orders.Select(o => o.Reference).ToArray());
			// No cloned order may be one of the original instances.
			Assert.IsFalse(clone.Orders.Any(o => customer.Orders.Contains(o)));
			OrderLineEntity line = clone.Orders.Single(o => o.Reference == "O1").OrderLines.Single();
			Assert.AreEqual(3, line.Quantity);
			// The cloned order's foreign key points at the cloned customer, not the original.
			Assert.AreEqual(clone.Id, line.Order.CustomerId);

			var deny = new RelationFilter(LLBLGenCommon.FilterListType.Blacklist);
			deny.DenyRelation(EntityRelations.OrderOrderLines);
			// Denying OrderOrderLines keeps the lines out of the clone, while allowing it in the
			// next filter brings P1 along.
			Assert.AreEqual(0, CloneEntityAsNew(o1, CloneHelper.CloneNewEntityLevel.EntityAndChildren, deny).OrderLines.Count);
			var allow = new RelationFilter();
			allow.AllowRelation(EntityRelations.OrderOrderLines);
			Assert.AreEqual("P1", CloneEntityAsNew(o1, CloneHelper.CloneNewEntityLevel.EntityAndChildren, allow).OrderLines.Single().Product);
			// One level: no children, and a parent not cloned is linked as the original.
			OrderEntity single = CloneEntityAsNew(o1, CloneHelper.CloneNewEntityLevel.SingleEntityOnly, null);
			Assert.AreEqual(0, single.OrderLines.Count);
			Assert.AreSame(customer, single.Customer);
		}

		[TestMethod]
		public void EntityHelper_CloneEntity_CopiesFieldValuesIntoANewInstance()
		{
			var customer = new CustomerEntity { Name = "C" };
			var order = new OrderEntity { Reference = "O1", Customer = customer };

			var copy = (OrderEntity)EntityHelper.CloneEntity(order);

			Assert.AreNotSame(order, copy);
			// Unlike CloneEntityAsNew, this copy keeps the original Id and foreign key.
			Assert.AreEqual(order.Id, copy.Id);
			Assert.AreEqual("O1", copy.Reference);
			Assert.AreEqual(customer.Id, copy.CustomerId);
			copy.Reference = "changed";
			Assert.AreEqual("O1", order.Reference, "the copy has fields of its own");
		}
	}
}
