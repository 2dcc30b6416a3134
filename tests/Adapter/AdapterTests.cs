/*
 * Integration tests that run the framework's adapter wrapper, unit-of-work containers, adapter
 * containers, entity views and static helpers against a database, using customer, order and note
 * entities. Most tests put a fresh Guid string into the names they save, so that counts and
 * lookups by name see only rows written by that test even though the database is shared. The
 * helpers below build field sets, predicates, collections and counts. The three classes at the top
 * give the full-text, typed-view and typed-list contracts that the wrapper's fetch methods read
 * their fields and relations from. Notes are self-servicing (Save, GetMulti), while customers and
 * orders go through adapters, so the containers and helpers are checked in both modes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using SD.LLBLGen.Pro.ORMSupportClasses;
using TorleVio.Framework.LLBLGen;
using TorleVio.Framework.LLBLGen.Containers;
using TorleVio.Framework.LLBLGen.Helpers;
using TorleVio.Framework.LLBLGen.Helpers.Predicates;
using TorleVio.Tests.Entities.EntityClasses;
using TorleVio.Tests.Entities.HelperClasses;
using TorleVio.Tests.Support;

namespace TorleVio.Tests.Adapter
{
    /// <summary>A customer searched by full text over its Name.</summary>
    [Serializable]
    public class SearchableCustomerEntity : CustomerEntity, IFullTextEntity
    {
        /// <summary>
        /// Name is the only field that full-text queries search, and a new list is built on each
        /// get. Perameters returns an empty list, so no string parameters are mapped.
        /// </summary>
        public IList<IEntityFieldCore> FullTextFieldsToIncludeInAutoQuery { get { return new List<IEntityFieldCore> { Fields["Name"] }; } }
        public IList<StringParameterMap> Perameters { get { return new List<StringParameterMap>(); } }
    }

    /// <summary>A typed view of customers (Id, Name), searched by full text over Name.</summary>
    public class CustomerView : DataTable, IFullTextTypedView
    {
        /// <summary>
        /// Column order follows the Fields arguments, with Id at index 0 and Name at index 1. The
        /// full-text test reads the resulting row by its "Name" column.
        /// </summary>
        public IEntityFields2 GetFieldsInfo() { return AdapterTests.Fields(F("CustomerEntity", "Id"), F("CustomerEntity", "Name")); }
        public IList<IEntityFieldCore> FullTextFieldsToIncludeInAutoQuery { get { return new List<IEntityFieldCore> { F("CustomerEntity", "Name") }; } }
        public IList<StringParameterMap> Perameters { get { return new List<StringParameterMap>(); } }
        private static EntityField2 F(string entity, string field) { return FieldInfoProvider.Field(entity, field); }
    }

    /// <summary>A typed list of orders with their customer's name.</summary>
    public class OrderList : DataTable, ITypedListLgp2
    {
        /// <summary>
        /// The bucket carries the order-to-customer relation, which is what lets each order's
        /// Reference sit beside its customer's Name in one row.
        /// </summary>
        public IRelationPredicateBucket GetRelationInfo() { RelationPredicateBucket bucket = new RelationPredicateBucket(); bucket.Relations.Add(EntityRelations.OrderCustomer); return bucket; }
        public IEntityFields2 GetFieldsInfo() { return AdapterTests.Fields(FieldInfoProvider.Field("OrderEntity", "Reference"), FieldInfoProvider.Field("CustomerEntity", "Name")); }
    }

    [TestClass]
    public class AdapterTests
    {
        /// <summary>
        /// Each test instance gets its own wrapper and reuses it across its calls. Rows saved
        /// through it stay in the database after the test, which is why most tests use tagged
        /// names.
        /// </summary>
        private readonly AdapterWrapper<TestAdapter> wrapper = new AdapterWrapper<TestAdapter>();

        /// <summary>
        /// Builds an IEntityFields2 sized to the argument count, defining each field at its
        /// argument position. So Fields(a, b) puts a at index 0 and b at index 1, and no arguments
        /// give an empty set.
        /// </summary>
        internal static IEntityFields2 Fields(params EntityField2[] fields)
        {
            IEntityFields2 toReturn = new EntityFields2(fields.Length);
            for (int i = 0; i < fields.Length; i++) toReturn.DefineField(fields[i], i);
            return toReturn;
        }

        /// <summary>
        /// Shorthand for a field looked up by entity and field name. Applying ==, != or | to its
        /// result builds the predicates and sort clauses used throughout.
        /// </summary>
        private static EntityField2 F(string entity, string field) { return FieldInfoProvider.Field(entity, field); }

        /// <summary>
        /// Returns an unsaved customer with one new order per reference, in argument order. The
        /// first test's order count of 1 shows that saving the customer is expected to save these
        /// orders too.
        /// </summary>
        private static CustomerEntity Customer(string name, params string[] references)
        {
            CustomerEntity customer = new CustomerEntity { Name = name };
            foreach (string reference in references) customer.Orders.Add(new OrderEntity { Reference = reference });
            return customer;
        }

        private static EntityCollection<TEntity> Collection<TEntity>() where TEntity : CommonEntityBase, new()
        {
            // The EntityFactory of TEntity lets the collection create entities of that type when
            // rows are fetched into it.
            return new EntityCollection<TEntity>(new EntityFactory<TEntity>());
        }

        /// <summary>
        /// Counts the TEntity rows that match the filter through a fresh TestAdapter, so the result
        /// does not depend on the wrapper's state.
        /// </summary>
        private static int Count<TEntity>(IPredicate filter) where TEntity : CommonEntityBase, new()
        {
            return new TestAdapter().GetDbCount(Collection<TEntity>(), new RelationPredicateBucket(filter));
        }

        /// <summary>
        /// Self-servicing count: fetches every note whose Text equals text exactly and returns how
        /// many came back.
        /// </summary>
        private static int NoteCount(string text)
        {
            NoteCollection notes = new NoteCollection();
            notes.GetMulti(new FieldCompareValuePredicate(new NoteEntity().Fields["Text"], ComparisonOperator.Equal, text));
            return notes.Count;
        }

        [TestMethod]
        public void AdapterWrapper_SavesDirectlyIntoAUnitOfWorkAndAsCollection_AndFetches()
        {
            // The "N" format gives 32 hex digits without hyphens, a name no other run writes.
            string tag = Guid.NewGuid().ToString("N");
            CustomerEntity direct = Customer(tag, "r1");
            Assert.IsTrue(wrapper.SaveEntity(direct));
            Assert.IsFalse(direct.IsNew);
            // A count of 1 order with the saved customer's Id shows that the "r1" order was saved
            // along with its customer.
            Assert.AreEqual(1, Count<OrderEntity>(F("OrderEntity", "CustomerId") == direct.Id));

            UnitOfWork2 uow = new UnitOfWork2();
            // Saved into the unit of work: the call returns true, but nothing is written until
            // CommitUow runs.
            Assert.IsTrue(wrapper.SaveEntity(Customer(tag), uow));
            Assert.AreEqual(1, Count<CustomerEntity>(F("CustomerEntity", "Name") == tag), "queued only");
            wrapper.CommitUow(uow);
            EntityCollection<CustomerEntity> customers = Collection<CustomerEntity>();
            customers.Add(Customer(tag));
            wrapper.SaveEntityCollection(customers, null, true, false);
            // 3 = the directly saved customer, the one committed from the unit of work, and the
            // one from the collection.
            Assert.AreEqual(3, Count<CustomerEntity>(F("CustomerEntity", "Name") == tag));

            CustomerEntity fetched = new CustomerEntity { Id = direct.Id };
            PrefetchPath2 path = new PrefetchPath2();
            path.Add(EntityRelations.CustomerOrders);
            // The prefetch path fills Orders, so Single() below finds the one saved order.
            Assert.IsTrue(wrapper.FetchEntity(fetched, path));
            Assert.AreEqual(tag, fetched.Name);
            Assert.IsFalse(fetched.IsNew || fetched.IsDirty);
            Assert.AreEqual("r1", fetched.Orders.Single().Reference);
            // A new customer has no Id to fetch by, and FetchEntity is expected to return false.
            Assert.IsFalse(wrapper.FetchEntity(new CustomerEntity()));
        }

        [TestMethod]
        public void AdapterWrapper_FetchEntityCollection_PagesAndCountsAllMatches()
        {
            CustomerEntity customer = Customer("pager", "c", "a", "b");
            wrapper.SaveEntity(customer);
            EntityCollection<OrderEntity> page = Collection<OrderEntity>();
            int recordCount = 0;
            // Sorted ascending, the references are a, b, c, which in pages of two are [a, b] and
            // [c]. The page fetched here holds only "c", while recordCount reports all 3 matches
            // rather than the page size.
            wrapper.FetchEntityCollection(page, null, null, new RelationPredicateBucket(F("OrderEntity", "CustomerId") == customer.Id),
                new SortExpression(F("OrderEntity", "Reference") | SortOperator.Ascending), null, 2, 2, 0, ref recordCount);
            Assert.AreEqual("c", page.Single().Reference);
            Assert.AreEqual(3, recordCount);

            // recordCount is preset to -1 so the assertion can show it is left unchanged. The zero
            // paging arguments fetch all three orders.
            recordCount = -1;
            page.Clear();
            wrapper.FetchEntityCollection(page, null, null, new RelationPredicateBucket(F("OrderEntity", "CustomerId") == customer.Id), null, null, 0, 0, 0, ref recordCount);
            Assert.AreEqual(3, page.Count);
            Assert.AreEqual(-1, recordCount, "-1 skips the count");
        }

        [TestMethod]
        public void AdapterWrapper_DynamicListsTypedViewsAndFullTextFetches()
        {
            string tag = Guid.NewGuid().ToString("N");
            // All three names carry the tag, but only two of them start with "Acme", the word the
            // searches below use.
            wrapper.SaveEntity(Customer("Acme Bolts " + tag, "x1", "x2"));
            wrapper.SaveEntity(Customer("Acme Nuts " + tag));
            wrapper.SaveEntity(Customer("Zenith " + tag));

            // Orders joined to their customer: one row per order, one column per field.
            RelationPredicateBucket bucket = new RelationPredicateBucket(F("CustomerEntity", "Name") == "Acme Bolts " + tag);
            // The relation joins each order to its customer, so the filter on the customer's Name
            // selects that customer's orders.
            bucket.Relations.Add(EntityRelations.OrderCustomer);
            DataTable list = new DataTable();
            wrapper.FetchDynamicList(Fields(F("OrderEntity", "Reference"), F("CustomerEntity", "Name")), list, bucket, null);
            CollectionAssert.AreEquivalent(new[] { "x1", "x2" }, list.Rows.Cast<DataRow>().Select(r => (string)r["Reference"]).ToArray());
            OrderList orders = new OrderList();
            wrapper.FetchTypedList(orders, new PredicateExpression(F("CustomerEntity", "Name") == "Acme Bolts " + tag), null);
            CollectionAssert.AreEquivalent(new[] { "x1", "x2" }, orders.Rows.Cast<DataRow>().Select(r => (string)r["Reference"]).ToArray());
            DataTable secondPage = new DataTable();
            // Sorted ascending the rows are x1 then x2, and these paging arguments are expected to
            // return the second row alone.
            wrapper.FetchDynamicList(Fields(F("OrderEntity", "Reference")), secondPage, bucket,
                new SortExpression(F("OrderEntity", "Reference") | SortOperator.Ascending), 0, false, null, 1, 2, null);
            Assert.AreEqual("x2", secondPage.Rows.Cast<DataRow>().Single()["Reference"]);

            int itemCount = 0;
            // The expected result is the two Acme customers sorted by Name descending, so Nuts
            // comes before Bolts, with itemCount reporting 2. Zenith carries the tag but is not
            // expected to match.
            IEntityCollection2 found = wrapper.FetchEntityCollectionUsingFullText(new SearchableCustomerEntity(), null, null, null, "Name", SortOperator.Descending, 0, 0, tag + " acm", ref itemCount);
            CollectionAssert.AreEqual(new[] { "Acme Nuts " + tag, "Acme Bolts " + tag }, found.Cast<CustomerEntity>().Select(c => c.Name).ToArray());
            Assert.AreEqual(2, itemCount);

            CustomerView view = new CustomerView();
            int count = 0;
            // Sorted ascending, the two matches are Bolts then Nuts. The paging arguments 2, 1 are
            // expected to yield only Nuts, while count still reports both matches.
            wrapper.FetchTypedViewUsingFullText(view, null, "Name", SortOperator.Ascending, 2, 1, "acme " + tag, ref count);
            Assert.AreEqual("Acme Nuts " + tag, view.Rows.Cast<DataRow>().Single()["Name"]);
            Assert.AreEqual(2, count);
            // The test passes its own adapter to check that the wrapper leaves a caller's adapter
            // with KeepConnectionOpen set.
            TestAdapter own = new TestAdapter();
            wrapper.FetchTypedView(own, new CustomerView(), new RelationPredicateBucket(F("CustomerEntity", "Name") == "Zenith " + tag), null, ref count);
            Assert.AreEqual(1, count);
            Assert.IsTrue(own.KeepConnectionOpen, "a caller's adapter is left open");
        }

        [TestMethod]
        public void AdapterWrapper_PerformInsertInto_SavesOneEntityPerFetchedRow()
        {
            string tag = Guid.NewGuid().ToString("N");
            wrapper.SaveEntity(Customer(tag, tag + "1", tag + "2"));
            RelationPredicateBucket bucket = new RelationPredicateBucket(F("CustomerEntity", "Name") == tag);
            bucket.Relations.Add(EntityRelations.OrderCustomer);
            // Fetches the tagged customer's order References through the relation and saves a
            // CustomerEntity from the fetched rows. The assertion checks for one customer named
            // after the second order's Reference.
            wrapper.PerformInsertInto(new CustomerEntity(), new List<int> { 1 }, Fields(F("OrderEntity", "Reference")), bucket, 0, null, false, null, 0, 0, null);
            Assert.AreEqual(1, Count<CustomerEntity>(F("CustomerEntity", "Name") == tag + "2"));
            // With an empty list, no bucket and an explicitly passed adapter, the call is expected
            // to throw NullReferenceException.
            Assert.Throws<NullReferenceException>(() => wrapper.PerformInsertInto(new CustomerEntity(), new List<int>(), Fields(F("OrderEntity", "Reference")), null, 0, null, false, null, 0, 0, new DataAccessAdapterBase()));
        }

        [TestMethod]
        public void UnitOfWorkContainer_AdapterTemplate_SavesDeletesAndDeletesMulti()
        {
            string tag = Guid.NewGuid().ToString("N");
            CustomerEntity kept = Customer(tag, "o1"), deleted = Customer(tag), byFilter = Customer(tag + "x", "o2");
            // Passing CustomerEntity's type gives an adapter-mode container, so Commit is called
            // with a TestAdapter.
            IUnitOfWorkContainer saves = LLBLGenCommon.CreateUnitOfWorkContainer(typeof(CustomerEntity));
            saves.AddForSave(kept);
            saves.AddForSave(deleted);
            saves.AddForSave(byFilter);
            // Commit is expected to report 3, one for each customer added for save.
            Assert.AreEqual(3, saves.Commit(new TestAdapter()));

            IUnitOfWorkContainer deletes = LLBLGenCommon.CreateUnitOfWorkContainer(typeof(CustomerEntity));
            deletes.AddForDelete(deleted);
            // The order delete is queued before the customer delete, and it reaches orders through
            // the relation by their customer's Name.
            deletes.AddDeleteMultiCall(Collection<OrderEntity>(), F("CustomerEntity", "Name") == tag + "x", new RelationCollection { EntityRelations.OrderCustomer });
            deletes.AddDeleteMultiCall(Collection<CustomerEntity>(), F("CustomerEntity", "Name") == tag + "x");
            // 3 = the customer deleted by entity, byFilter's single order, and byFilter itself.
            Assert.AreEqual(3, deletes.Commit(new TestAdapter(), true));
            // Of the tagged customers, only kept remains, and its order o1 is untouched, as the
            // last assertion checks.
            Assert.AreEqual(1, Count<CustomerEntity>(F("CustomerEntity", "Name") == tag));
            Assert.AreEqual(0, Count<CustomerEntity>(F("CustomerEntity", "Name") == tag + "x"));
            Assert.AreEqual(0, Count<OrderEntity>(F("OrderEntity", "CustomerId") == byFilter.Id));
            Assert.AreEqual(1, Count<OrderEntity>(F("OrderEntity", "CustomerId") == kept.Id));
        }

        [TestMethod]
        public void UnitOfWorkContainer_SelfServicing_CommitsInTheTransaction_AndRollbackUndoes()
        {
            string tag = Guid.NewGuid().ToString("N");
            NoteEntity note = new NoteEntity { Text = tag };
            // Notes are self-servicing, so this container commits through an ITransaction instead
            // of an adapter.
            IUnitOfWorkContainer saves = LLBLGenCommon.CreateUnitOfWorkContainer(typeof(NoteEntity));
            saves.AddForSave(note);
            ITransaction transaction = LLBLGenCommon.CreateTransaction(typeof(NoteEntity), IsolationLevel.ReadCommitted, "save");
            Assert.AreEqual(1, saves.Commit(transaction));
            // A null result is what the test expects from a commit that succeeded.
            Assert.IsNull(LLBLGenCommon.CommitTransaction(transaction));
            Assert.AreEqual(1, NoteCount(tag));

            IUnitOfWorkContainer deletes = LLBLGenCommon.CreateUnitOfWorkContainer(typeof(NoteEntity));
            deletes.AddDeleteMultiCall(new NoteCollection(), new FieldCompareValuePredicate(note.Fields["Text"], ComparisonOperator.Equal, tag));
            // Here the transaction is created from a note instance rather than from its type.
            transaction = LLBLGenCommon.CreateTransaction(note, IsolationLevel.ReadCommitted, "delete");
            // Passing false leaves the transaction open: the deletion is already seen by the count
            // below, and Rollback then brings the note back.
            Assert.AreEqual(1, deletes.Commit(transaction, false));
            Assert.AreEqual(0, NoteCount(tag));
            transaction.Rollback();
            Assert.AreEqual(1, NoteCount(tag));
        }

        [TestMethod]
        public void AdapterContainer_FetchesInBothModes()
        {
            CustomerEntity customer = Customer("container");
            wrapper.SaveEntity(customer);
            CustomerEntity fetched = new CustomerEntity { Id = customer.Id };
            TestAdapter adapter = new TestAdapter();
            // The container wraps a caller's adapter. After the fetch, that adapter's connection
            // is expected to be both open and marked to stay open until CloseConnection.
            using (AdapterContainer container = new AdapterContainer(adapter))
            {
                container.FetchEntity(fetched, null);
                Assert.IsTrue(adapter.IsConnectionOpen && adapter.KeepConnectionOpen);
                container.CloseConnection();
                Assert.IsFalse(adapter.IsConnectionOpen);
            }
            Assert.AreEqual("container", fetched.Name);

            NoteEntity note = new NoteEntity { Text = "stored" };
            note.Save();
            note.Text = "edited";
            // Built from NoteEntity's type for self-servicing. Fetching overwrites the unsaved
            // "edited" with the stored Text.
            using (AdapterContainer container = new AdapterContainer(typeof(NoteEntity), "fetch"))
            {
                container.FetchEntity(note, null);
                container.CloseConnection();
            }
            Assert.AreEqual("stored", note.Text);
        }

        [TestMethod]
        public void EntityViewContainer_SortsFiltersIndexesAndProjects()
        {
            EntityCollection<CustomerEntity> customers = Collection<CustomerEntity>();
            CustomerEntity b = Customer("b"), a = Customer("a"), c = Customer("c");
            customers.Add(b);
            customers.Add(a);
            customers.Add(c);
            // The view starts over b, a, c. Sorting by Name descending gives c, b, a, and the
            // filter drops b, leaving c, a. Hence Count is 2, Item(1) is a, and IndexOf(c) is 0.
            IEntityViewContainer view = LLBLGenCommon.CreateIEntityViewContainer(customers);
            view.Sorter = new SortExpression(F("CustomerEntity", "Name") | SortOperator.Descending);
            view.Filter = F("CustomerEntity", "Name") != "b";
            Assert.AreEqual(2, view.Count);
            Assert.AreSame(a, view.Item(1));
            Assert.AreEqual(0, view.IndexOf(c));
            CollectionAssert.AreEqual(new[] { c, a }, view.Cast<CustomerEntity>().ToArray());
            Assert.AreEqual(2, view.ToEntityCollection().Count);
            // RelatedCollection is expected to be the very collection the view was created from.
            Assert.AreSame(customers, view.RelatedCollection);

            DataTable projection = new DataTable();
            // The projection copies Name into column "N" in view order, giving c then a, with the
            // filtered-out b absent.
            view.CreateProjection(new List<IEntityPropertyProjector> { new EntityPropertyProjector(F("CustomerEntity", "Name"), "N") }, projection);
            CollectionAssert.AreEqual(new[] { "c", "a" }, projection.Rows.Cast<DataRow>().Select(r => (string)r["N"]).ToArray());

            NoteCollection notes = new NoteCollection();
            notes.Add(new NoteEntity { Text = "n" });
            // A self-servicing collection yields a view too.
            Assert.AreEqual(1, LLBLGenCommon.CreateIEntityViewContainer(notes).Count);
        }

        [TestMethod]
        public void LLBLGenCommon_FetchesRefetchesAndCommitsAdapterTransactions()
        {
            string tag = Guid.NewGuid().ToString("N");
            TestAdapter adapter = new TestAdapter();
            // Both saves run inside this transaction. CommitTransaction is expected to return null
            // and leave neither a transaction in progress nor an open connection.
            adapter.StartTransaction(IsolationLevel.ReadCommitted, "t");
            adapter.SaveEntity(Customer(tag + "b"), true, false);
            adapter.SaveEntity(Customer(tag + "a"), true, false);
            Assert.IsNull(LLBLGenCommon.CommitTransaction(adapter));
            Assert.IsFalse(adapter.IsTransactionInProgress || adapter.IsConnectionOpen);

            PredicateExpression either = new PredicateExpression(F("CustomerEntity", "Name") == tag + "a");
            // Either name matches, and the ascending sort returns the "a" customer first even
            // though "b" was saved first.
            either.AddWithOr(F("CustomerEntity", "Name") == tag + "b");
            RelationPredicateBucket bucket = new RelationPredicateBucket(either);
            EntityCollectionBase2<CustomerEntity> fetched = LLBLGenCommon.FetchEntityCollection<CustomerEntity>(new TestAdapter(), bucket, null,
                new SortExpression(F("CustomerEntity", "Name") | SortOperator.Ascending));
            CollectionAssert.AreEqual(new[] { tag + "a", tag + "b" }, fetched.Select(c => c.Name).ToArray());

            NoteEntity note = new NoteEntity { Text = tag };
            note.Save();
            note.Text = "changed";
            // Without the flag, RefetchEntity is expected to refill and return the same instance,
            // discarding the unsaved "changed".
            Assert.AreSame(note, LLBLGenCommon.RefetchEntity(note));
            Assert.AreEqual(tag, note.Text);
            // With true, a different instance holding the stored Text is returned.
            IEntity fresh = LLBLGenCommon.RefetchEntity(note, true);
            Assert.AreNotSame(note, fresh);
            Assert.AreEqual(tag, ((NoteEntity)fresh).Text);
            // A new note has no stored row to refetch, and the call is expected to throw.
            Assert.Throws<Exception>(() => LLBLGenCommon.RefetchEntity(new NoteEntity(), true));
        }

        [TestMethod]
        public void DynamicListHelper_GetIDsFromRelatedEntity_GivesTheForeignKeyOfOneRow()
        {
            CustomerEntity customer = Customer("ids", "o1", "o2");
            wrapper.SaveEntity(customer);
            OrderEntity order = customer.Orders[0];
            RelationPredicateBucket bucket = new RelationPredicateBucket(F("OrderEntity", "Id") == order.Id);
            bucket.Relations.Add(EntityRelations.OrderCustomer);
            // The filter picks one order by Id, with the relation to its customer. The expected
            // result is a single row holding that order's CustomerId, and the relation is removed
            // from the caller's bucket.
            DataTable ids = DynamicListHelper.GetIDsFromRelatedEntity(bucket, new TestAdapter());
            Assert.AreEqual(customer.Id, ids.Rows.Cast<DataRow>().Single()["CustomerId"]);
            Assert.AreEqual(0, bucket.Relations.Count, "the last relation is taken off the caller's bucket");

            bucket = new RelationPredicateBucket(F("OrderEntity", "CustomerId") == customer.Id);
            bucket.Relations.Add(EntityRelations.OrderCustomer);
            // This filter matches both of the customer's orders, so more than one row comes back,
            // and the helper is expected to throw.
            Assert.Throws<Exception>(() => DynamicListHelper.GetIDsFromRelatedEntity(bucket, new TestAdapter()));
        }
    }
}
