/*
 * Checks that OrderDetailEntity objects keep separate live subtotals whether they have different
 * primary keys, share one, or are binary clones. Each test builds entities, simulates a fetch,
 * checks Equals and GetHashCode, attaches a LiveCalculation to each, and then edits one entity to
 * confirm the other's Subtotal stays put.
 */
using System;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Obtics.Collections;
using Obtics;
using DynamicDummyObjects.EntityClasses;
using DummyUnitTests.Support;
using System.Xml.XPath;
using Obtics.Values;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using ORMSupportClasses = SD.LLBLGen.Pro.ORMSupportClasses;


namespace DummyUnitTests
{
    /// <summary>
    ///This is a test class for ObticsComparerTest and is intended
    ///to contain all ObticsComparerTest Unit Tests
    ///</summary>
    [TestClass()]
    public class ObticsComparerTest
    {
        private TestContext testContextInstance;

        /// <summary>
        ///Gets or sets the test context which provides
        ///information about and functionality for the current test run.
        ///</summary>
        public TestContext TestContext
        {
            get
            {
                return testContextInstance;
            }
            set
            {
                testContextInstance = value;
            }
        }

        [TestMethod()]
        public void TestFetchDifferentPrimaryKeys()
        {
            // Two fresh Guids give two distinct primary keys, so the entities are expected to
            // differ in both equality and hash code.
            Guid guid1 = Guid.NewGuid();
            Guid guid2 = Guid.NewGuid();

            OrderDetailEntity orderDetail1 = CreateEntity(guid1);
            OrderDetailEntity orderDetail2 = CreateEntity(guid2);

            Helpers.SimulateDBFetch(orderDetail1);
            Helpers.SimulateDBFetch(orderDetail2);

            Assert.AreNotEqual(orderDetail1, orderDetail2);
            Assert.AreNotEqual(orderDetail1.GetHashCode(), orderDetail2.GetHashCode());

            // Each constructor writes the first observed value into Subtotal;
            // TestCalculationsFunctional only reads Subtotal, so both must exist first.
            LiveCalculation calculation1 = new LiveCalculation(orderDetail1);
            LiveCalculation calculation2 = new LiveCalculation(orderDetail2);

            TestCalculationsFunctional(orderDetail1, orderDetail2);
        }

        [TestMethod()]
        public void TestFetchSamePrimaryKey()
        {
            Guid guid = Guid.NewGuid();

            OrderDetailEntity orderDetail1 = CreateEntity(guid);
            OrderDetailEntity orderDetail2 = CreateEntity(guid);

            Helpers.SimulateDBFetch(orderDetail1);
            Helpers.SimulateDBFetch(orderDetail2);

            // The same key on two separately built entities must make them equal, with equal
            // hashes, after the simulated fetch.
            Assert.AreEqual(orderDetail1, orderDetail2);
            Assert.AreEqual(orderDetail1.GetHashCode(), orderDetail2.GetHashCode());

            LiveCalculation calculation1 = new LiveCalculation(orderDetail1);
            LiveCalculation calculation2 = new LiveCalculation(orderDetail2);

            TestCalculationsFunctional(orderDetail1, orderDetail2);
        }

        [TestMethod()]
        public void TestClone()
        {
            OrderDetailEntity orderDetail1 = CreateEntity(Guid.NewGuid());

            Helpers.SimulateDBFetch(orderDetail1);

            // The binary round trip yields a separate object that must still compare equal to its
            // source and hash the same.
            OrderDetailEntity orderDetail2 = Helpers.CloneObject(orderDetail1);

            Assert.AreEqual(orderDetail1, orderDetail2);
            Assert.AreEqual(orderDetail1.GetHashCode(), orderDetail2.GetHashCode());

            LiveCalculation calculation1 = new LiveCalculation(orderDetail1);
            LiveCalculation calculation2 = new LiveCalculation(orderDetail2);

            TestCalculationsFunctional(orderDetail1, orderDetail2);
        }

        /// <summary>
        /// From Quantity 5 and Price 2 (Subtotal 10 for both), item1 goes to 6 x 2 = 12 while item2
        /// must stay 10; then item2 goes to 5 x 2.25 = 11.25 while item1 must stay 12; finally
        /// item2 goes to 8 x 2.25 = 18.
        /// </summary>
        private static void TestCalculationsFunctional(OrderDetailEntity item1, OrderDetailEntity item2)
        {
            TestCalculationFunctional(item1);

            TestCalculationFunctional(item2);

            decimal before = item2.Subtotal;

            item1.Quantity += 1;

            TestCalculationFunctional(item1);

            Assert.AreEqual(before, item2.Subtotal);

            decimal before2 = item1.Subtotal;

            item2.Price += .25m;

            TestCalculationFunctional(item2);
            
            Assert.AreEqual(before2, item1.Subtotal);

            item2.Quantity += 3;

            TestCalculationFunctional(item2);
        }

        private static void TestCalculationFunctional(OrderDetailEntity item)
        {
            // Compiling and running the expression directly gives an expected value independent of
            // the live observer that set Subtotal.
            decimal computedSubtotal = Calculations.CalculateSubtotal().Compile()(item);

            Assert.AreEqual(computedSubtotal, item.Subtotal);
        }

        private static OrderDetailEntity CreateEntity(Guid primaryKey)
        {
            OrderDetailEntity entity = new OrderDetailEntity(primaryKey);

            entity.Quantity = 5;
            entity.Price = 2;

            return entity;
        }

         
    }


    public class Helpers
    {
        /// <summary>
        /// Puts an entity into the state a database load would leave, so the tests compare fetched
        /// rather than new entities; throws if the first primary key field is null or Guid.Empty.
        /// </summary>
        public static void SimulateDBFetch(ORMSupportClasses.IEntity2 entity)
        {
            if (entity.PrimaryKeyFields[0].CurrentValue == null || entity.PrimaryKeyFields[0].CurrentValue.Equals(Guid.Empty))
                throw new Exception("Must have a Primary Key to simulate a fetch!");
          
            foreach (ORMSupportClasses.IEntityField2 field in entity.Fields)
            {
                // Rewrites each field with its own current value, so values are unchanged, and
                // clears its changed and null flags.
                field.ForcedCurrentValueWrite(field.CurrentValue, field.CurrentValue);
                field.IsChanged = false;
                field.IsNull = false;
            }

            entity.IsNew = false;
            entity.IsDirty = false;
            entity.Fields.State = ORMSupportClasses.EntityState.Fetched;
        }

        public static TType CloneObject<TType>(TType original)
        {
            return (TType)CloneObject((object)original);
        }

        /// <summary>
        /// Deep-copies through BinaryFormatter with a Clone streaming context; the object graph
        /// must be serializable or Serialize throws.
        /// </summary>
        public static object CloneObject(object original)
        {
            MemoryStream ms = new MemoryStream();

            BinaryFormatter binaryFormatter = new BinaryFormatter(null, new StreamingContext(StreamingContextStates.Clone));
    
            binaryFormatter.Serialize(ms, original);

            // Serialize leaves the position at the end, so the stream is rewound before
            // Deserialize reads it back.
            ms.Seek(0, SeekOrigin.Begin);

            object clone = binaryFormatter.Deserialize(ms);

            ms.Close();

            return clone;
        }
    }
}
