/*
 * Tests the framework's helper pieces against the caller entities: calculated fields found through
 * a helper fields class, the field validators with their default and custom verdicts, and the
 * event-argument, delegate and filter-argument carriers that pass values between callers. Each
 * test builds its entities in memory and touches no database. The calculated-field test relies on
 * the static constructor of the helper fields class, which runs the first time its Label field is
 * read.
 */
using System;
using System.Linq;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using SD.LLBLGen.Pro.ORMSupportClasses;
using TorleVio.Framework.LLBLGen;
using TorleVio.Framework.LLBLGen.Helpers;
using TorleVio.Framework.LLBLGen.Validators;
using TorleVio.Tests.Entities.EntityClasses;
using TorleVio.Tests.Entities.HelperClasses;
using TorleVio.Tests.Helpers.EntityClasses;
using TorleVio.Tests.Helpers.HelperClasses;

namespace TorleVio.Tests.Helpers
{
	[TestClass]
	public class HelperTests
	{
		// A9: the helper fields class's static constructor fills Label through
		// AutomaticallyCreateCalculatedFields; the container and LLBLGenCommon find it by property name.
		[TestMethod]
		public void CalculatedFields_AreFoundOnTheHelperFieldsClass()
		{
			// Reading Label first runs the static constructor of RankedLineFields, so the field
			// already exists before the entity-based call below.
			EntityProperty label = RankedLineFields.Label;
			RankedLineEntity line = new RankedLineEntity { Product = "bolt", Quantity = 3 };
			// Calling the entity overload again must keep the field made by the static
			// constructor; the AreSame check fails if it is replaced.
			FieldsHelper.AutomaticallyCreateCalculatedFields(line);
			Assert.AreSame(label, RankedLineFields.Label);
			Assert.AreEqual("Label", label.Name);
			Assert.AreEqual(typeof(string), label.DataType);

			// A container built from the entity alone lists the calculated fields of its type,
			// here only Label.
			CollectionAssert.AreEqual(new[] { label }, new CalculatedFieldsContainer<RankedLineEntity>(line).CalculatedFields.ToList());
			// With false the container starts empty, as the count of zero confirms.
			CalculatedFieldsContainer<RankedLineEntity> manual = new CalculatedFieldsContainer<RankedLineEntity>(line, false);
			Assert.AreEqual(0, manual.CalculatedFields.Count);
			EntityCollection<RankedLineEntity> lines = new EntityCollection<RankedLineEntity>(new EntityFactory<RankedLineEntity>());
			// The collection overload finds the fields from the collection's entity type, even
			// though the collection holds no entity.
			CollectionAssert.AreEqual(new[] { label }, LLBLGenCommon.GetCalculatedFields(lines).ToList());
			// Quantity, a persisted field the helper class also lists, is left out.
			CollectionAssert.AreEqual(new[] { "Label" }, LLBLGenCommon.CreateCalculatedFields(line).Select(f => f.Name).ToList());

			// An entity without ICalculatedFields: an empty list, or an error when they are required.
			Assert.AreEqual(0, LLBLGenCommon.GetCalculatedFields(new OrderLineEntity(), false).Count);
			Assert.ThrowsExactly<ArgumentException>(() => LLBLGenCommon.GetCalculatedFields(new OrderLineEntity()));
		}

		// A11
		[TestMethod]
		public void FieldValidators_GiveTheirVerdicts()
		{
			RankedLineEntity line = new RankedLineEntity();
			// The entity's current Id passes; null fails with the fixed message checked below.
			FieldValidatorBase notNull = FieldValidators.NotNull(line.Fields["Id"]);
			Assert.IsTrue(notNull.isValid(line, line.Id).isValid);
			isValidEventArgs missing = notNull.isValid(line, null);
			Assert.IsFalse(missing.isValid);
			Assert.AreEqual("Field must have a value!", missing.InvalidReason);
			Assert.IsFalse(notNull.isValid(line, Guid.Empty).isValid);

			// The delegate only ever marks failure and never sets a pass, so the verdict for a
			// positive value comes from the validator's starting state.
			CustomFieldValidatorDelegate positive = (value, e) => { if ((int)value <= 0) e.Set(false, "must be positive"); };
			FieldValidatorBase custom = FieldValidators.CustomFieldValidator(line.Fields["Quantity"], positive);
			// 2 passes because the delegate leaves the arguments alone and the factory-built
			// validator starts valid; the false overload below starts invalid instead.
			Assert.IsTrue(custom.isValid(line, 2).isValid);
			Assert.AreEqual("must be positive", custom.isValid(line, 0).InvalidReason);
			// Not valid by default: a value the delegate leaves alone fails.
			Assert.IsFalse(new CustomFieldValidator(line.Fields["Quantity"], positive, false).isValid(line, 2).isValid);
		}

		// A13: the carriers hold what a caller builds them with.
		[TestMethod]
		public void ArgumentAndEventCarriers_CarryTheirValues()
		{
			// These instances serve only as identity markers: each AreSame check needs the exact
			// object back from the carrier.
			DataAccessAdapterBase adapter = new DataAccessAdapterBase();
			CustomerEntity customer = new CustomerEntity();
			PrefetchPath2 prefetch = new PrefetchPath2();
			RelationPredicateBucket bucket = new RelationPredicateBucket();

			EntityFetchingEventArgs fetching = new EntityFetchingEventArgs(adapter, customer, prefetch, bucket);
			Assert.AreSame(adapter, ((ILLBLGenDataEventArgs)fetching).AdapterToUse);
			Assert.AreSame(customer, fetching.EntityToFetch);
			Assert.AreSame(prefetch, fetching.PrefetchPathToUse);
			Assert.AreSame(bucket, fetching.FilterToUse);
			// The overload without an adapter leaves AdapterToUse null.
			Assert.IsNull(new EntityFetchingEventArgs(customer, prefetch, bucket).AdapterToUse);
			// The bool-only overload sets Cancel directly.
			Assert.IsTrue(new EntityFetchingEventArgs(true).Cancel);

			IEntityCore fetched = null;
			EntityFetchedEventHandler onFetched = (sender, e) => fetched = e.FetchedEntity;
			onFetched(adapter, new FetchedEntityEventArgs(customer));
			Assert.AreSame(customer, fetched);
			string changedField = null;
			DataErrorInfoChangedEventHandler onError = (sender, e) => changedField = e.FieldName;
			onError(customer, new DataErrorInfoChangedEventArgs("Name"));
			Assert.AreEqual("Name", changedField);
			// The delegate writes its item count through the ref parameter: page 2 times size 10
			// gives 20, and the bucket comes back as passed.
			FetchObjectDelegate fetch = (IDataAccessAdapter a, IRelationPredicateBucket b, SortExpression s, int page, int size, ref int count) => { count = page * size; return b; };
			int itemCount = 0;
			Assert.AreSame(bucket, fetch(adapter, bucket, null, 2, 10, ref itemCount));
			Assert.AreEqual(20, itemCount);
			Delegates.GetEntityMethod<CustomerEntity> getCustomer = () => customer;
			Assert.AreSame(customer, getCustomer());

			Assert.IsNotNull(new ViewFilterArgs().Sorter);
			CollectionFetchFilterArgs collectionArgs = new CollectionFetchFilterArgs { PageNumber = 2, PageSize = 10, MaxItemsToReturn = 50 };
			// The filter arguments expose the bucket's own predicate expression and relations, not
			// copies, so adding to either changes the bucket.
			Assert.AreSame(collectionArgs.Bucket.PredicateExpression, collectionArgs.PredicateExpression);
			Assert.AreSame(collectionArgs.Bucket.Relations, collectionArgs.Relations);
			// This only checks that the three values are stored as set: 2 * 10 * 50 = 1000.
			Assert.AreEqual(2 * 10 * 50, collectionArgs.PageNumber * collectionArgs.PageSize * collectionArgs.MaxItemsToReturn);
			Assert.IsNotNull(new DynamicListFetchFilterArgs().Grouping);
			Assert.AreEqual("EntityContrivanceManager", gcConstants.ContrivanceManager);
		}
	}
}
