/*
 * Tests SortableManager and the sorted-view helpers of LLBLGenCommon on three ISortable caller
 * entities whose sort field is an int, a double and a short. Each test adds entities out of order
 * to a collection, builds a sorted view or view container from it, and checks that the view
 * follows the sort field. Moves go through a manager wrapped around the container, and after a
 * move the test reads both the view order and the renumbered sort values.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using SD.LLBLGen.Pro.ORMSupportClasses;
using TorleVio.Framework.LLBLGen;
using TorleVio.Framework.LLBLGen.Containers;
using TorleVio.Framework.LLBLGen.UnOrganized;
using TorleVio.Tests.Entities.HelperClasses;
using TorleVio.Tests.Helpers.EntityClasses;

namespace TorleVio.Tests.Helpers
{
	[TestClass]
	public class SortableTests
	{
		/// <summary>
		/// Quantity is the sort position of RankedLineEntity, so this value sets the line's
		/// starting place.
		/// </summary>
		private static RankedLineEntity Line(string product, int quantity)
		{
			return new RankedLineEntity { Product = product, Quantity = quantity };
		}

		// A10: a sorted view of new lines; MoveUp / MoveDown renumber the view and swap neighbours.
		[TestMethod]
		public void SortableManager_MovesEntitiesWithinTheSortedView()
		{
			RankedLineEntity a = Line("a", 50), b = Line("b", 70), c = Line("c", 90);
			EntityCollection<RankedLineEntity> lines = new EntityCollection<RankedLineEntity>(new EntityFactory<RankedLineEntity>());
			lines.Add(c); lines.Add(a); lines.Add(b);
			// The sort field is resolved from the entity type, with no instance passed.
			Assert.AreEqual("Quantity", LLBLGenCommon.GetISortableField<RankedLineEntity>().Name);
			// The view sorts ascending on Quantity, so insertion order c, a, b comes back as a, b,
			// c.
			EntityView2<RankedLineEntity> view = LLBLGenCommon.CreateSortedEntityView(lines);
			CollectionAssert.AreEqual(new[] { a, b, c }, view.ToList());

			SortableManager<RankedLineEntity> manager = new SortableManager<RankedLineEntity>((EntityViewContainer<RankedLineEntity>)LLBLGenCommon.CreateSortedEntityViewContainer(lines));
			// With start number 1 a move renumbers the whole view from 1: after MoveUp(c) the
			// order a, c, b carries 1, 2, 3 instead of 50, 90, 70.
			manager.SortOrderStartNumber = 1;
			manager.MoveUp(c);
			CollectionAssert.AreEqual(new[] { a, c, b }, view.ToList());
			CollectionAssert.AreEqual(new[] { 1, 2, 3 }, view.Select(e => e.Quantity).ToList());
			// MoveDown swaps a with its next neighbour, c.
			manager.MoveDown(a);
			CollectionAssert.AreEqual(new[] { c, a, b }, view.ToList());

			// At the ends, and for an entity not in the view, nothing moves.
			manager.MoveUp(c);
			manager.MoveDown(b);
			// An entity that was never added to the collection is ignored.
			manager.MoveDown(Line("x", 0));
			CollectionAssert.AreEqual(new[] { c, a, b }, view.ToList());
			CollectionAssert.AreEqual(new[] { 1, 2, 3 }, view.Select(e => e.Quantity).ToList());
		}

		// A10 on a double sort field: numbered and moved as an int field would be.
		[TestMethod]
		public void SortableManager_DoubleField()
		{
			WeightedLineEntity a = new WeightedLineEntity { Weight = 0.5 }, b = new WeightedLineEntity { Weight = 0.7 };
			EntityCollection<WeightedLineEntity> lines = new EntityCollection<WeightedLineEntity>(new EntityFactory<WeightedLineEntity>());
			lines.Add(b); lines.Add(a);
			SortableManager<WeightedLineEntity> manager = new SortableManager<WeightedLineEntity>((EntityViewContainer<WeightedLineEntity>)LLBLGenCommon.CreateSortedEntityViewContainer(lines));
			// No start number is set, so numbering begins at 0: b, moved above a, gets 0 and a
			// gets 1.
			manager.MoveUp(b);
			CollectionAssert.AreEqual(new double?[] { 0, 1 }, new[] { b.Weight, a.Weight });
		}

		// A10 on the self-servicing template: descending view; a short sort field.
		[TestMethod]
		public void SortableManager_SelfServicingShortField()
		{
			StepEntity x = new StepEntity { Rank = 1 }, y = new StepEntity { Rank = 2 }, z = new StepEntity { Rank = 3 };
			StepCollection steps = new StepCollection();
			steps.Add(x); steps.Add(z); steps.Add(y);
			// The Descending overload reverses the order, giving ranks 3, 2, 1.
			EntityView<StepEntity> view = LLBLGenCommon.CreateSortedEntityView(steps, SortOperator.Descending);
			CollectionAssert.AreEqual(new[] { z, y, x }, view.ToList());

			StepCollection ascending = new StepCollection();
			ascending.Add(x); ascending.Add(y); ascending.Add(z);
			SortableManager<StepEntity> manager = new SortableManager<StepEntity>((EntityViewContainer<StepEntity>)LLBLGenCommon.CreateSortedEntityViewContainer(ascending));
			// Moving x (rank 1) down swaps it with y, and the renumbering from 0 gives y, x, z the
			// ranks 0, 1, 2.
			manager.MoveDown(x);
			CollectionAssert.AreEqual(new short?[] { 0, 1, 2 }, new[] { y.Rank, x.Rank, z.Rank });
		}
	}
}
