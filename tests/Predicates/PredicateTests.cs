/*
 * Tests the predicate, full-text, sort and expression-field helpers, partly against a database
 * reached through TestAdapter and partly in memory through InMemoryQuery. SearchableOrderLine
 * tells the full-text helpers which field the words are matched in and which bracketed token names
 * map to which field. Rows saved for database queries carry a unique tag or reference, so each
 * query picks out only the rows its own test saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using SD.LLBLGen.Pro.ORMSupportClasses;
using TorleVio.Framework.LLBLGen;
using TorleVio.Framework.LLBLGen.DataAccess;
using TorleVio.Framework.LLBLGen.DataAccess.Functions;
using TorleVio.Framework.LLBLGen.Helpers;
using TorleVio.Framework.LLBLGen.Helpers.Predicates;
using TorleVio.Tests.Entities.EntityClasses;
using TorleVio.Tests.Entities.HelperClasses;
using TorleVio.Tests.Support;

namespace TorleVio.Tests.Predicates
{
    /// <summary>The caller's searchable order line: words are searched in Product, "[qty op n]" compares Quantity.</summary>
    public class SearchableOrderLine : OrderLineEntity, IFullTextEntity
    {
        public IList<IEntityFieldCore> FullTextFieldsToIncludeInAutoQuery
        {
            get { return new List<IEntityFieldCore> { PredicateTests.LineField("Product") }; }
        }

        /// <summary>
        /// Maps the token name qty to Quantity, so a token such as [qty&gt;10] in the search text
        /// compares Quantity.
        /// </summary>
        public IList<StringParameterMap> Perameters
        {
            get { return new List<StringParameterMap> { new StringParameterMap(PredicateTests.LineField("Quantity"), "qty") }; }
        }
    }

    [TestClass]
    public class PredicateTests
    {
        /// <summary>
        /// Builds a field of OrderLineEntity by name, shared by the searchable entity and the
        /// tests.
        /// </summary>
        public static EntityField2 LineField(string name)
        {
            return FieldInfoProvider.Field("OrderLineEntity", name);
        }

        private static OrderLineEntity SaveLine(string product, int quantity, Guid? orderId = null)
        {
            var line = new OrderLineEntity { Product = product, Quantity = quantity, OrderId = orderId };
            new TestAdapter().SaveEntity(line, true, false);
            return line;
        }

        // A3
        [TestMethod]
        public void FullTextFetch_ReturnsLinesMatchingTokensWordsAndLastWordPrefix_Sorted()
        {
            // A word unique to this run and shared by its rows, so rows saved by other runs never
            // match.
            string tag = "t" + Guid.NewGuid().ToString("N");
            SaveLine(tag + " red widget", 12);
            SaveLine(tag + " red widgets", 25);
            SaveLine(tag + " red widget", 3);
            SaveLine(tag + " red wheel", 20);
            SaveLine(tag + " blue widget", 15);
            int count = 0;
            // The token keeps only rows with Quantity above 10, the words tag and red must both
            // appear, and the last word wid matches as a prefix. Of the five rows, 3 fails the
            // token, wheel does not start with wid and blue lacks red, which leaves 25 and 12
            // sorted descending on Quantity.
            IEntityCollection2 found = new AdapterWrapper<TestAdapter>().FetchEntityCollectionUsingFullText(new SearchableOrderLine(), null, null, null,
                "Quantity", SortOperator.Descending, 0, 0, "[qty>10] " + tag + " red wid", ref count);
            CollectionAssert.AreEqual(new[] { 25, 12 }, found.Cast<OrderLineEntity>().Select(l => l.Quantity).ToArray());
            // count receives the number of matches through the ref argument.
            Assert.AreEqual(2, count);
        }

        [TestMethod]
        public void ParameterTokens_ReadNameOperatorAndWholeNumber()
        {
            // The value is the whole number after the operator, and the name x2 may contain
            // digits.
            Assert.AreEqual(12, StringParametersHelper.ExtractParameterValue("[x2=12]"));
            Assert.AreEqual(ComparisonOperator.NotEqual, StringParametersHelper.ConvertRawToOperator("[x<>3]"));
            // Name matching ignores case, while max does not match x.
            Assert.IsTrue(StringParametersHelper.DoesStringMatchParameter("[X<>5]", "x"));
            Assert.IsFalse(StringParametersHelper.DoesStringMatchParameter("[max=5]", "x"));
            // >= is not among the operators the converter accepts, so it throws a plain Exception.
            Assert.ThrowsExactly<Exception>(() => StringParametersHelper.ConvertToOperator(">="));
        }

        [TestMethod]
        public void BuildFullTextPredicate_EmptyGivesNull_TokensAloneFilterOnlyTheirField()
        {
            var searchable = new SearchableOrderLine();
            // Empty search text yields no predicate at all rather than an empty expression.
            Assert.IsNull(FullTextPredicateHelper.BuildFullTextPredicate(string.Empty, searchable));
            // zzz names no mapped parameter and adds no condition, and with no words Product is
            // not filtered, so only qty<5 decides: 4 passes and 6 fails.
            IPredicateExpression tokens = FullTextPredicateHelper.BuildFullTextPredicate("[qty<5][zzz=1]", searchable);
            Assert.IsTrue(InMemoryQuery.Matches(tokens, new OrderLineEntity { Product = "any", Quantity = 4 }));
            Assert.IsFalse(InMemoryQuery.Matches(tokens, new OrderLineEntity { Product = "any", Quantity = 6 }));
            // Empty text gives no sort either.
            Assert.IsNull(SortHelper.CalculateSort(string.Empty, searchable, SortOperator.Ascending));
        }

        [TestMethod]
        public void BuildINPredicate_FetchesOrdersWithLines_OrWithoutWhenNegated()
        {
            string reference = Guid.NewGuid().ToString();
            var withLines = new OrderEntity { Reference = reference };
            var without = new OrderEntity { Reference = reference };
            var adapter = new TestAdapter();
            adapter.SaveEntity(withLines, true, false);
            adapter.SaveEntity(without, true, false);
            SaveLine("p", 1, withLines.Id);
            // Both passes run on the same two orders: false keeps the order that has a line, true
            // keeps the one without.
            foreach (bool negate in new[] { false, true })
            {
                var bucket = new RelationPredicateBucket(FieldInfoProvider.Field("OrderEntity", "Reference") == reference);
                // Order Id is tested against the OrderId values of order lines, inverted when
                // negate is true.
                bucket.PredicateExpression.Add(PredicatesHelper.BuildINPredicate(FieldInfoProvider.Field("OrderEntity", "Id"), LineField("OrderId"), negate));
                var orders = new EntityCollection<OrderEntity>(new EntityFactory<OrderEntity>());
                adapter.FetchEntityCollection(orders, bucket, 0, null, null);
                Assert.AreEqual(negate ? without.Id : withLines.Id, orders.Single().Id);
            }
        }

        [TestMethod]
        public void CommonPredicates_CompareValueTrueLeftJoinAndEntityFilters()
        {
            OrderLineEntity a = SaveLine("alpha", 7), b = SaveLine("beta", 3);
            IPredicate moreThan5 = LLBLGenCommon.GetCompareValuePredicate(LineField("Quantity"), ComparisonOperator.GreaterThan, 5);
            Assert.IsTrue(InMemoryQuery.Matches(moreThan5, a));
            Assert.IsFalse(InMemoryQuery.Matches(moreThan5, b));
            // The true predicate holds for any row, here b.
            Assert.IsTrue(InMemoryQuery.Matches(LLBLGenCommon.getTruePredicate(LineField("Product")), b));

            // Left join: a row without a joined entity (null key) passes, a joined one must pass the filters.
            PredicateExpression leftJoin = LLBLGenCommon.getLeftJoinWHEREClause(a, new PredicateExpression(LineField("Product") == "alpha"));
            Assert.IsTrue(InMemoryQuery.Matches(leftJoin, a));
            Assert.IsFalse(InMemoryQuery.Matches(leftJoin, b));
            // The callback supplies field values in place of the entity's own; returning null for
            // Id makes b look unjoined, so it passes.
            Assert.IsTrue(InMemoryQuery.Matches(leftJoin, b, f => f.Name == "Id" ? null : b.GetFieldByName(f.Name).CurrentValue, null));

            // Deny list (default) and allow list; another instance with the same key counts as the entity.
            var aCopy = new OrderLineEntity { Id = a.Id };
            // The deny list built from a excludes aCopy, which shares only a's Id.
            Assert.IsFalse(InMemoryQuery.Matches(LLBLGenCommon.CreateEntityFilter(a), aCopy));
            Assert.IsTrue(InMemoryQuery.Matches(LLBLGenCommon.CreateEntityFilter(a), b));
            // The allow list keeps only entities whose key is in the list.
            PredicateExpression allowA = LLBLGenCommon.CreateEntityFilter(new List<OrderLineEntity> { a }, LLBLGenCommon.FilterListType.Whitelist);
            Assert.IsTrue(InMemoryQuery.Matches(allowA, aCopy));
            Assert.IsFalse(InMemoryQuery.Matches(allowA, b));
        }

        // A4
        [TestMethod]
        public void ExpressionFields_GiveTheSqlTheyAreWrittenFor()
        {
            int marker = 0;
            // Raw SQL and a number are wrapped in parentheses as written.
            Assert.AreEqual("(SELECT MAX(Price) FROM OrderDetail)", new RawSqlField("top", "SELECT MAX(Price) FROM OrderDetail").ExpressionToApply.ToQueryText(ref marker, false));
            Assert.AreEqual("(42)", new RawSqlField("n", 42).ExpressionToApply.ToQueryText(ref marker, false));
            // The static string is quoted and its single quote doubled.
            Assert.AreEqual("('O''Brien')", new StaticStringField("name", "O'Brien").ExpressionToApply.ToQueryText(ref marker, false));
            var field = new ExpressionField("due", new GetDateInXMinutesDbFunction(-5));
            var inMinutes = (DbFunctionCall)field.ExpressionToApply;
            // The minute offset goes in as parameter @p1 with value -5 instead of inline in the
            // SQL.
            Assert.AreEqual("DATEADD(mi,@p1,getdate())", inMinutes.ToQueryText(ref marker, false));
            Assert.AreEqual(-5, inMinutes.Parameters["@p1"]);
        }
    }
}
