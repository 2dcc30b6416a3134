/*
 * Exercises the LLBLGenCommon helpers against a small customer, order and order-line family:
 * building entities, collections and fields by type, walking and editing relations in memory,
 * deleting through an adapter or a self-servicing entity, comparing fields, values, relations and
 * keys, filtering a DataTable, and the null-entity marker. Most tests start from Graph, so their
 * expected counts follow from its shape of one customer, two orders and one line.
 * AuditedCustomerEntity, AuditedNoteEntity and the EntityClasses.CustomerEntity at the end
 * override GetAllRelations so that the helpers meet a relation marked with AuditCore inheritance
 * info, or one with an empty navigator name.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using SD.LLBLGen.Pro.ORMSupportClasses;
using TorleVio.Framework.LLBLGen;
using TorleVio.Framework.LLBLGen.Helpers;
using TorleVio.Tests.Entities.EntityClasses;
using TorleVio.Tests.Entities.HelperClasses;
using DynamicDummyObjects.EntityClasses;
using DDO = DynamicDummyObjects.HelperClasses;
using L = TorleVio.Framework.LLBLGen.LLBLGenCommon;

namespace TorleVio.Tests.Common
{
	/// <summary>A customer whose Orders collection is the link to an AuditCore subtype, and which has defaults.</summary>
	[Serializable]
	public class AuditedCustomerEntity : CustomerEntity, IDefaultValues
	{
		/// <summary>
		/// Replaces the inherited relation list with a single Orders relation that carries
		/// AuditCore inheritance info on its foreign-key side. It has the same type, navigator,
		/// direction and field pair as EntityRelations.CustomerOrders, so RelationsMatch is
		/// expected to treat the two as equal. CreateAuditCoreEntity is expected to add an
		/// OrderEntity to Orders through it.
		/// </summary>
		public override List<IEntityRelation> GetAllRelations()
		{
			EntityRelation audit = new EntityRelation(RelationType.OneToMany, "Orders", true);
			audit.AddEntityFieldPair(FieldInfoProvider.Field("CustomerEntity", "Id"), FieldInfoProvider.Field("OrderEntity", "CustomerId"));
			audit.InheritanceInfoFkSideEntity = new InheritanceInfo("AuditCore");
			return new List<IEntityRelation> { audit };
		}

		/// <summary>
		/// Reached through IDefaultValues; the SetDefaultValues test expects exactly this name
		/// afterwards.
		/// </summary>
		public void LoadDefaultValues() { Name = "(new customer)"; }
	}

	/// <summary>A self-servicing note whose Notes collection is the link to an AuditCore subtype.</summary>
	public class AuditedNoteEntity : NoteEntity
	{
		/// <summary>
		/// The relation below names Notes as its navigator, and CreateAuditCoreEntity is expected
		/// to put the entity it creates at index 0 of this collection.
		/// </summary>
		public NoteCollection Notes { get; } = new NoteCollection();

		public override List<IEntityRelation> GetAllRelations()
		{
			// Unlike the customer version, no field pair is added: the relation carries only its
			// navigator and the AuditCore marker.
			EntityRelation audit = new EntityRelation(RelationType.OneToMany, "Notes", true);
			audit.InheritanceInfoFkSideEntity = new InheritanceInfo("AuditCore");
			return new List<IEntityRelation> { audit };
		}
	}

	[TestClass]
	public class LLBLGenCommonTests
	{
		/// <summary>Customer c with orders o1 (one line) and o2.</summary>
		private static CustomerEntity Graph(out OrderEntity o1, out OrderEntity o2, out OrderLineEntity line)
		{
			// Setting the Customer and Order navigators fills c.Orders and o1.OrderLines and sets
			// the foreign keys. o1 is linked before o2, so o1 sits at index 0 and o2 at index 1,
			// which the IndexOf and clone lookups below rely on.
			CustomerEntity c = new CustomerEntity { Name = "c" };
			o1 = new OrderEntity { Reference = "o1", Customer = c };
			o2 = new OrderEntity { Reference = "o2", Customer = c };
			line = new OrderLineEntity { Product = "p", Order = o1 };
			return c;
		}

		// A5
		[TestMethod]
		public void CreateByType_BuildsEntitiesCollectionsAndFieldsFromTheGeneratedClasses()
		{
			// OrderDetailEntity comes from DynamicDummyObjects, so the expected collection, fields
			// type and inheritance provider are the DDO helper types paired with that entity.
			OrderDetailEntity detail = L.CreateEntity<OrderDetailEntity>();
			Assert.IsTrue(detail.IsNew);
			// The type given is a customer but the name asks for OrderEntity, and an OrderEntity
			// is expected back.
			Assert.IsInstanceOfType(L.CreateEntity(typeof(CustomerEntity), "OrderEntity"), typeof(OrderEntity));
			IEntityCollectionCore details = L.CreateEntityCollectionCore(typeof(OrderDetailEntity));
			Assert.IsInstanceOfType(details, typeof(DDO.EntityCollection<OrderDetailEntity>));
			Assert.IsInstanceOfType(L.CreateEntity(details), typeof(OrderDetailEntity));
			Assert.IsInstanceOfType(L.CreateEntityCollection2<OrderEntity>(), typeof(EntityCollection<OrderEntity>));
			details.Add(detail);
			// With true the new collection is expected to hold the same entity instance, not a
			// copy.
			Assert.AreSame(detail, L.CreateEntityCollectionCore(details, true)[0]);
			Assert.AreEqual("OrderDetailEntity", L.GetEntityFactoryCore(details).ForEntityName);
			Assert.AreSame(DDO.InheritanceInfoProviderSingleton.GetInstance(), L.GetInheritanceInfoProvider(typeof(OrderDetailEntity)));
			Assert.AreEqual(typeof(DDO.OrderDetailFields), L.GetHelperFieldsType(detail));
			Assert.AreEqual(typeof(OrderDetailEntity), L.GetEntityType(typeof(DDO.OrderDetailFields)));
			Assert.AreEqual(typeof(OrderDetailEntity), L.GetEntityType(details));
			// NoteEntity derives from EntityBase and the adapter entities from EntityBase2; the
			// access type is expected to follow that split, and fields are likewise expected as
			// EntityField or EntityField2.
			Assert.AreEqual(L.DataAccessType.Adapter, L.GetDataAccessType(typeof(OrderDetailEntity)));
			Assert.AreEqual(L.DataAccessType.Adapter, L.GetEntityClassType(details));
			Assert.AreEqual(L.DataAccessType.SelfServicing, L.GetDataAccessType(typeof(NoteEntity)));
			Assert.IsInstanceOfType(L.CreateEntityCollection<NoteEntity>(), typeof(NoteCollection));
			Assert.AreEqual(typeof(NoteEntity), L.GetEntityType(new NoteCollection()));
			Assert.IsInstanceOfType(L.CreateEntityField(typeof(NoteEntity), "Text"), typeof(EntityField));
			IEntityFieldCore quantity = L.CreateEntityField(typeof(OrderDetailEntity), "Quantity");
			Assert.IsInstanceOfType(quantity, typeof(EntityField2));
			Assert.AreEqual(typeof(int), quantity.DataType);
			IFieldInfo customerId = L.CreateEntityFieldInfo(typeof(OrderEntity), "CustomerId");
			// CustomerId is registered as nullable in FieldInfoProvider; the containing object
			// name is expected without the Entity suffix.
			Assert.IsTrue(customerId.IsNullable);
			Assert.AreEqual("Order", customerId.ContainingObjectName);
			Assert.AreEqual(typeof(decimal), L.CreateEntityProperty(typeof(OrderDetailEntity), "Price").DataType);
			AuditedCustomerEntity customer = new AuditedCustomerEntity();
			L.SetDefaultValues(customer);
			Assert.AreEqual("(new customer)", customer.Name);
		}

		[TestMethod]
		public void CreateByType_RejectsWhatItCannotBuild()
		{
			// IEntityCore is an interface, so there is no type to build. ThrowsExactly rejects
			// derived exception types, while Throws below accepts any derived exception.
			Assert.ThrowsExactly<ArgumentException>(() => L.CreateEntity(typeof(IEntityCore)));
			Assert.ThrowsExactly<ArgumentNullException>(() => L.CreateEntityCollectionCore((IEntityCore)null));
			Assert.Throws<Exception>(() => L.GetHelperFieldsType(typeof(string)));
			// OrderEntity has no field registered under this name.
			Assert.Throws<Exception>(() => L.CreateEntityFieldInfo(typeof(OrderEntity), "Missing"));
		}

		// A6
		[TestMethod]
		public void WalkRelations_FindsParentsChildrenAndRelationsOfTheGraph()
		{
			CustomerEntity c = Graph(out OrderEntity o1, out OrderEntity o2, out OrderLineEntity line);
			Assert.AreSame(c, L.GetParentEntities(o1)[EntityRelations.OrderCustomer]);
			// With these flags the two orders are expected in a new collection, not in c.Orders
			// itself.
			IEntityCollectionCore orders = L.GetChildEntities(c, false, true)[EntityRelations.CustomerOrders];
			Assert.AreEqual(2, orders.Count);
			Assert.AreNotSame(c.Orders, orders);
			Assert.AreEqual(0, L.GetSiblingEntities(c).Count);
			Assert.AreSame(c, L.GetRelatedEntity(o1, EntityRelations.OrderCustomer));
			Assert.AreSame(c.Orders, L.GetRelatedEntityCollection(c, EntityRelations.CustomerOrders));
			Assert.AreEqual(c.Id, L.GetRelatedEntityID(o1, EntityRelations.OrderCustomer));
			// Index 1 of an order is CustomerId and index 0 of a customer is Id, as registered in
			// FieldInfoProvider. That pair identifies OrderCustomer when seen from OrderEntity.
			Assert.AreSame(EntityRelations.OrderCustomer, L.FindRelation(typeof(OrderEntity), o1.Fields[1], c.Fields[0]));
			Assert.AreSame(EntityRelations.OrderCustomer, L.GetRelationForForeignKey(o1, o1.Fields[1]));
			Assert.AreSame(EntityRelations.CustomerOrders, L.GetRelationSwitchedPerspective(EntityRelations.OrderCustomer, o1));
			// The summary keys are the two navigators plus the foreign-key field, and a change of
			// parent through the key field is expected to be resolved by ID.
			CollectionAssert.AreEquivalent(new[] { "Customer", "CustomerId", "OrderLines" }, new List<string>(L.GetRelationSummaries(o1).Keys));
			Assert.AreEqual(L.EntityDataSourceSpecification.ByID, L.GetRelationSummaries(o1)["CustomerId"].ParentChangedMethod);
			// The four entities are c, o1, o2 and line.
			Assert.AreEqual(4, L.GetEntitiesInGraph(c).Count);
			Assert.IsTrue(L.HasRelatedEntities(line));
			Assert.IsFalse(L.HasRelatedEntities(new OrderLineEntity()));
			// Every entity in the graph is new, so at least one is dirty.
			Assert.IsTrue(L.RecursiveIsDirty(c));
			// o1 is listed twice but counted once. The three keys are the customer, order and
			// order-line type names.
			Dictionary<string, IEntityCollectionCore> byType = L.CompactEntitiesIntoEntityCollectionsByEntityType(new List<IEntityCore> { c, o1, o2, line, o1 });
			Assert.AreEqual(2, byType["OrderEntity"].Count);
			Assert.AreEqual(3, byType.Count);
		}

		[TestMethod]
		public void EditRelations_SetsRemovesAndCascadesInMemory()
		{
			CustomerEntity c = Graph(out OrderEntity o1, out OrderEntity o2, out OrderLineEntity line);
			CustomerEntity other = new CustomerEntity();
			OrderEntity o3 = new OrderEntity();
			// Linking o3 under the other customer sets its foreign key to that customer's Id; the
			// next call repoints the key to c.
			L.SetRelatedEntity(other, o3, EntityRelations.CustomerOrders);
			Assert.AreEqual(other.Id, o3.CustomerId);
			L.SetRelatedEntityID(o3, c, EntityRelations.OrderCustomer);
			Assert.AreEqual(c.Id, o3.CustomerId);

			// The tracker is attached before the removals so that any entity they record can be
			// checked afterwards.
			L.SetRemovedEntitiesTracker(c.Orders, new EntityCollection<OrderEntity>(new EntityFactory<OrderEntity>()));
			L.RemoveFromAllParents(o2, true, true);
			Assert.IsFalse(c.Orders.Contains(o2));
			// This removal is expected to record nothing in the tracker, while the key of o2 is
			// cleared.
			Assert.AreEqual(0, L.GetRemovedEntitiesTracker(c.Orders).Count);
			Assert.IsNull(o2.CustomerId);
			L.RemoveAllChildren(o1, false, true);
			Assert.AreEqual(0, o1.OrderLines.Count);
			Assert.IsNull(line.OrderId);

			// line is reattached so the cascade below has a grandchild to remove; this time o1 is
			// expected to be recorded in the tracker.
			line.Order = o1;
			L.CascadeDeleteInMemory(c);
			Assert.AreEqual(0, c.Orders.Count);
			Assert.AreEqual(0, o1.OrderLines.Count);
			Assert.AreSame(o1, L.GetRemovedEntitiesTracker(c.Orders)[0]);
		}

		[TestMethod]
		public void EditRelations_SkipsAHiddenNavigator_AndDetachesAParentsOwnCollection()
		{
			// This is the subclass at the end of the file, whose first relation has an empty
			// navigator; RemoveAllChildren is expected to pass it by and still empty Orders
			// through CustomerOrders.
			EntityClasses.CustomerEntity hidden = new EntityClasses.CustomerEntity();
			new OrderEntity { Customer = hidden };
			L.RemoveAllChildren(hidden);
			Assert.AreEqual(0, hidden.Orders.Count);

			CustomerEntity c = Graph(out OrderEntity o1, out OrderEntity o2, out OrderLineEntity line);
			// The collection overload is expected to empty the collection and clear each order's
			// Customer navigator.
			L.RemoveFromAllParents(c.Orders);
			Assert.AreEqual(0, c.Orders.Count);
			Assert.IsNull(o1.Customer);
			Assert.IsNull(o2.Customer);
		}

		[TestMethod]
		public void DeleteEntity_DetachesInMemoryAndDeletesThroughTheAdapter()
		{
			CustomerEntity c = Graph(out OrderEntity o1, out OrderEntity o2, out OrderLineEntity line);
			DataAccessAdapterBase adapter = new DataAccessAdapterBase();
			// The third argument asks for a recursive save, so the whole graph is stored and o2
			// and line can be fetched afterwards.
			adapter.SaveEntity(c, false, true);
			// With true o2 only leaves c.Orders and its row stays fetchable; with false in the
			// next call the row is gone.
			L.DeleteEntity(o2, true, adapter, c.Orders);
			Assert.IsFalse(c.Orders.Contains(o2));
			Assert.IsTrue(adapter.FetchEntity(new OrderEntity { Id = o2.Id }, null));
			L.DeleteEntity(o2, false, adapter);
			Assert.IsFalse(adapter.FetchEntity(new OrderEntity { Id = o2.Id }, null));
			L.DeleteEntityCollection(o1.OrderLines, false, adapter);
			Assert.AreEqual(0, o1.OrderLines.Count);
			Assert.IsFalse(adapter.FetchEntity(new OrderLineEntity { Id = line.Id }, null));

			NoteEntity note = new NoteEntity();
			// The self-servicing entity saves, refetches and is deleted by itself, so DeleteEntity
			// is called without an adapter.
			note.Save();
			Assert.IsTrue(note.Refetch());
			NoteCollection notes = new NoteCollection { note };
			L.DeleteEntity(note, false, notes);
			Assert.AreEqual(0, notes.Count);
			Assert.IsFalse(note.Refetch());
		}

		[TestMethod]
		public void CreateAuditCoreEntity_AddsANewEntityToTheAuditCoreCollection()
		{
			AuditedCustomerEntity c = new AuditedCustomerEntity();
			IEntityCore audit = L.CreateAuditCoreEntity(c);
			Assert.IsInstanceOfType(audit, typeof(OrderEntity));
			Assert.AreSame(audit, c.Orders[0]);
			AuditedNoteEntity note = new AuditedNoteEntity();
			Assert.AreSame(L.CreateAuditCoreEntity(note), note.Notes[0]);
		}

		[TestMethod]
		public void CollectionHelper_AddsRemovesAndFindsInAnyCollection()
		{
			CustomerEntity c = Graph(out OrderEntity o1, out OrderEntity o2, out OrderLineEntity line);
			// This copy holds the same two orders as c.Orders, so changes to the copy must leave
			// c.Orders at two entries.
			IEntityCollectionCore copy = L.CreateEntityCollectionCore((IEntityCollectionCore)c.Orders, true);
			Assert.AreEqual(1, CollectionHelper.IndexOf(copy, o2));
			Assert.IsTrue(CollectionHelper.Contains(copy, o1.ObjectID));
			CollectionHelper.Remove(copy, o1);
			// The cast chooses the entity overload of Contains rather than the ObjectID overload
			// used above.
			Assert.IsFalse(CollectionHelper.Contains(copy, (IEntityCore)o1));
			CollectionHelper.Clear(copy);
			Assert.AreEqual(0, copy.Count);
			Assert.AreEqual(2, c.Orders.Count);
		}

		// A7
		[TestMethod]
		public void CompareAndFind_MatchesFieldsValuesRelationsAndKeys()
		{
			CustomerEntity c = Graph(out OrderEntity o1, out OrderEntity o2, out OrderLineEntity line);
			// Both orders hold c.Id as CustomerId, so the current values match. Their References,
			// "o1" and "o2", do not, yet the default match level is expected to accept them.
			Assert.IsTrue(L.FieldsMatch(o1.Fields[1], o2.Fields[1], L.EntityFieldMatchLevel.CurrentValuesOnly));
			Assert.IsFalse(L.FieldsMatch(o1.Fields[2], o2.Fields[2], L.EntityFieldMatchLevel.CurrentValuesOnly));
			Assert.IsTrue(L.FieldsMatch(o1.Fields[2], o2.Fields[2]));
			// line holds o1's Id, while a fresh line has no OrderId at all.
			Assert.IsFalse(L.FieldsMatch(new List<IEntityFieldCore> { line.Fields[1] }, new List<IEntityFieldCore> { new OrderLineEntity().Fields[1] }, L.EntityFieldMatchLevel.CurrentValuesOnly));
			// An int and a long with the same value are expected not to match, and two nulls only
			// match when the third argument is true.
			Assert.IsFalse(L.ValuesMatch(1, 1L));
			Assert.IsFalse(L.ValuesMatch(null, null));
			Assert.IsTrue(L.ValuesMatch(null, null, true));
			Assert.IsFalse(L.ValuesMatch(Guid.Empty, Guid.Empty));
			// These two differ only in the AuditCore inheritance info, whereas CustomerOrders and
			// OrderCustomer differ in direction.
			Assert.IsTrue(L.RelationsMatch(EntityRelations.CustomerOrders, new AuditedCustomerEntity().GetAllRelations()[0]));
			Assert.IsFalse(L.RelationsMatch(EntityRelations.CustomerOrders, EntityRelations.OrderCustomer));

			CustomerEntity clone = (CustomerEntity)CloneHelper.CloneEntityGraph(c);
			Assert.IsTrue(L.PrimaryKeysMatch(c, clone));
			Assert.IsFalse(L.PrimaryKeysMatch(o1, o2));
			// o1 was the first order, so its clone is at index 0 of clone.Orders.
			Assert.AreSame(clone.Orders[0], L.GetEntityInGraph(o1, clone));
			Assert.AreSame(o1, L.GetEntityInCollection(c.Orders, o1));
			// c.Orders holds o1 itself, which is not a clone of it, while clone.Orders holds its
			// clone.
			Assert.IsFalse(L.EntityHasClone(c.Orders, o1));
			Assert.IsTrue(L.EntityHasClone(clone.Orders, o1));
			OrderEntity samePk = new OrderEntity { Id = o2.Id };
			// samePk shares o2's Id but not its object, so only the primary-key level finds it.
			Assert.AreSame(samePk, L.GetEntityInCollection(new List<IEntityCore> { o1, samePk }, o2, L.CloneMatchLevel.SamePrimaryKey));
			Assert.IsNull(L.GetEntityInCollection(new List<IEntityCore> { o2 }, o2, L.CloneMatchLevel.ClonedObjectID | L.CloneMatchLevel.SamePrimaryKey));
			// Two entities carry o2's key, so an AnyMatch lookup has no single answer and is
			// expected to throw.
			Assert.Throws<Exception>(() => L.GetEntityInCollection(new List<IEntityCore> { samePk, new OrderEntity { Id = o2.Id } }, o2, L.CloneMatchLevel.AnyMatch));

			Assert.AreSame(o2, L.FindEntityInCollection(c.Orders, new FieldCompareValuePredicate(FieldInfoProvider.Field("OrderEntity", "Reference"), null, ComparisonOperator.Equal, "o2")));
			Assert.IsNull(L.FindEntityInCollection(c.Orders, new FieldCompareValuePredicate(FieldInfoProvider.Field("OrderEntity", "Reference"), null, ComparisonOperator.Equal, "none")));
			// Both orders have c.Id as CustomerId, so the predicate matches more than one entity
			// and is expected to throw.
			Assert.Throws<Exception>(() => L.FindEntityInCollection(c.Orders, new FieldCompareValuePredicate(FieldInfoProvider.Field("OrderEntity", "CustomerId"), null, ComparisonOperator.Equal, c.Id)));
		}

		[TestMethod]
		public void ReturnMatches_CopiesAtMostTheAskedNumberOfMatchingRows()
		{
			DataTable table = new DataTable();
			table.Columns.Add("Name", typeof(string));
			// Three of the four names start with "a", so a limit of 2 cuts the result, while a
			// limit of 10 returns all 3.
			foreach (string name in new[] { "ab", "b", "ac", "ad" }) table.Rows.Add(name);
			Assert.AreEqual(2, DataTablesHelper.returnMatches("Name LIKE 'a%'", table, 2).Rows.Count);
			Assert.AreEqual(3, DataTablesHelper.returnMatches("Name LIKE 'a%'", table, 10).Rows.Count);
			DataTable none = DataTablesHelper.returnMatches("Name = 'x'", table, 10);
			Assert.AreEqual(0, none.Rows.Count);
			// A result with no matching rows is expected to keep the column schema of the source,
			// and the source table keeps all 4 rows.
			Assert.AreEqual(1, none.Columns.Count);
			Assert.AreEqual(4, table.Rows.Count);
		}

		// A8
		[TestMethod]
		public void NullEntity_IsAStoredLookingEntityWithANullKey()
		{
			CustomerEntity c = Graph(out OrderEntity o1, out OrderEntity o2, out OrderLineEntity line);
			Assert.IsFalse(L.ContainsNULLEntity(c.Orders));
			// The null entity is expected to join c.Orders, taking the count from 2 to 3, with a
			// null key and with IsNew and IsDirty both false.
			OrderEntity nullOrder = L.CreateNullEntity<OrderEntity>(c.Orders);
			Assert.IsNull(nullOrder.Fields[0].CurrentValue);
			Assert.IsFalse(nullOrder.IsNew || nullOrder.IsDirty);
			Assert.IsTrue(L.isNULLEntity(nullOrder));
			Assert.IsFalse(L.isNULLEntity(o1));
			Assert.IsTrue(L.ContainsNULLEntity(c.Orders));
			Assert.AreSame(nullOrder, L.GetNULLEntity(c.Orders));
			Assert.AreEqual(3, c.Orders.Count);
			Assert.IsTrue(L.isNULLEntity(L.CreateNullEntity<NoteEntity>(new NoteCollection())));
		}
	}
}

namespace TorleVio.Tests.Common.EntityClasses
{
	/// <summary>A customer with a second one-to-many relation to orders, whose navigator is hidden. It
	/// and its order take their bases' names in an EntityClasses namespace, as relations find their
	/// entities by type name there.</summary>
	[Serializable]
	public class CustomerEntity : Entities.EntityClasses.CustomerEntity
	{
		/// <summary>
		/// The hidden relation has an empty navigator and the same field pair as CustomerOrders. It
		/// is listed first, so helpers meet it before the real one.
		/// </summary>
		public override List<IEntityRelation> GetAllRelations()
		{
			EntityRelation hidden = new EntityRelation(RelationType.OneToMany, "", true);
			hidden.AddEntityFieldPair(FieldInfoProvider.Field("CustomerEntity", "Id"), FieldInfoProvider.Field("OrderEntity", "CustomerId"));
			return new List<IEntityRelation> { hidden, EntityRelations.CustomerOrders };
		}
	}

	[Serializable]
	public class OrderEntity : Entities.EntityClasses.OrderEntity
	{
	}
}
