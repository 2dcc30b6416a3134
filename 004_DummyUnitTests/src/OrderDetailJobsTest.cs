/*
 * Tests the generated OrderDetail data classes in three areas: entity construction and field
 * change tracking, the factories and field metadata, and the LINQ, query-element and collection
 * support. Each test builds its own objects. The LINQ test saves an entity through a
 * DataAccessAdapterBase and queries it back through LinqMetaData on the same adapter, so it relies
 * on that adapter returning what was saved. Where a factory or singleton should be shared, AreSame
 * checks object identity rather than equality.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using DynamicDummyObjects;
using DynamicDummyObjects.EntityClasses;
using DynamicDummyObjects.FactoryClasses;
using DynamicDummyObjects.HelperClasses;
using DynamicDummyObjects.Linq;
using DynamicDummyObjects.RelationClasses;
using SD.LLBLGen.Pro.LinqSupportClasses;
using SD.LLBLGen.Pro.ORMSupportClasses;

namespace DummyUnitTests
{
    /// <summary>Jobs D1, D2 and D5 of the OrderDetail data classes.</summary>
    [TestClass]
    public class OrderDetailJobsTest
    {
        /// <summary>
        /// Rejects only negative values for the Quantity field and passes every other field. For
        /// example, Quantity -1 gives false, Quantity 3 gives true, and Price with any value gives
        /// true. The cast expects Quantity values to arrive as boxed ints.
        /// </summary>
        private class NoNegativeQuantity : IValidator
        {
            public bool ValidateFieldValue(IEntityCore involvedEntity, int fieldIndex, object value)
            {
                return fieldIndex != (int)OrderDetailFieldIndex.Quantity || (int)value >= 0;
            }
        }

        [TestMethod]
        public void TestCreateAndSetProperties()
        {
            Guid id = Guid.NewGuid();
            IValidator validator = new NoNegativeQuantity();
            // One entity for each constructor: default, given fields, validator only, id only, and
            // id with validator. The loop checks that every one of them starts new, with Quantity
            // null.
            OrderDetailEntity[] entities = { new OrderDetailEntity(), new OrderDetailEntity(new OrderDetailEntityFactory().CreateFields()),
                new OrderDetailEntity(validator), new OrderDetailEntity(id), new OrderDetailEntity(id, validator) };
            foreach (OrderDetailEntity entity in entities)
            {
                List<string> raised = new List<string>();
                // Records every raised property name, so the assert below proves that setting
                // Quantity raises exactly one event and that it names Quantity.
                entity.PropertyChanged += (sender, e) => raised.Add(e.PropertyName);
                Assert.IsTrue(entity.IsNew);
                Assert.IsTrue(entity.TestCurrentFieldValueForNull(OrderDetailFieldIndex.Quantity));
                // The stored value is null, yet the property reads 0, so the getter gives the
                // type's default for a null field.
                Assert.AreEqual(0, entity.Quantity);

                entity.Quantity = 3;

                Assert.AreEqual(3, entity.Quantity);
                Assert.IsTrue(entity.IsDirty);
                Assert.IsTrue(entity.Fields[(int)OrderDetailFieldIndex.Quantity].IsChanged);
                Assert.IsFalse(entity.Fields[(int)OrderDetailFieldIndex.Price].IsChanged);
                CollectionAssert.AreEqual(new[] { "Quantity" }, raised);
                Assert.IsFalse(entity.TestCurrentFieldValueForNull(OrderDetailFieldIndex.Quantity));
                // Only the current value changes; the original value stays null after the set.
                Assert.IsTrue(entity.TestOriginalFieldValueForNull(OrderDetailFieldIndex.Quantity));
            }
            // Only the constructors given an id set it; the default constructor leaves Guid.Empty.
            Assert.AreEqual(Guid.Empty, entities[0].Id);
            Assert.AreEqual(id, entities[3].Id);
            Assert.AreEqual(id, entities[4].Id);

            // The validator given to the constructor rejects the value, which is then not stored.
            entities[4].Quantity = -1;
            Assert.AreEqual(3, entities[4].Quantity);
            // This entity has the same id but no validator, so the same -1 is stored. The
            // rejection above therefore comes from the validator and not from the id.
            entities[3].Quantity = -1;
            Assert.AreEqual(-1, entities[3].Quantity);
        }

        [TestMethod]
        public void TestFactoriesAndMetadata()
        {
            IEntityFactory2 factory = EntityFactoryFactory.GetFactory(typeof(OrderDetailEntity));
            // The lookup by enum, the lookup by type and the entity's own factory all return one
            // shared instance.
            Assert.AreSame(factory, EntityFactoryFactory.GetFactory(EntityType.OrderDetailEntity));
            Assert.AreSame(factory, new OrderDetailEntity().GetEntityFactory());
            Assert.IsNull(EntityFactoryFactory.GetFactory(typeof(string)));
            Assert.IsInstanceOfType(GeneralEntityFactory.Create(EntityType.OrderDetailEntity), typeof(OrderDetailEntity));
            // An unknown EntityType value gives null rather than throwing.
            Assert.IsNull(GeneralEntityFactory.Create((EntityType)99));

            IEntityFields2 fields = factory.CreateFields();
            Assert.AreEqual((int)OrderDetailFieldIndex.AmountOfFields, fields.Count);
            // Create(fields) uses the passed fields object itself as the entity's Fields, not a
            // copy.
            Assert.AreSame(fields, ((OrderDetailEntity)factory.Create(fields)).Fields);
            Assert.IsTrue(((OrderDetailEntity)factory.Create()).IsNew);
            Assert.IsInstanceOfType(factory.CreateEntityCollection(), typeof(EntityCollection<OrderDetailEntity>));
            // The factory returns itself whatever values it is given, here a five-element array
            // and null.
            Assert.AreSame(factory, factory.GetEntityFactory(new object[5], null));
            Assert.AreEqual(0, factory.CreateHierarchyRelations("o").Count);
            Assert.AreEqual("OrderDetailEntity", factory.ForEntityName);

            Assert.AreEqual("Subtotal", EntityFieldsFactory.CreateEntityFieldsObject(EntityType.OrderDetailEntity)[(int)OrderDetailFieldIndex.Subtotal].Name);
            Assert.IsNull(EntityFieldsFactory.CreateEntityFieldsObject((EntityType)99));
            Assert.AreEqual(typeof(decimal), OrderDetailFields.Price.DataType);
            Assert.IsTrue(OrderDetailFields.Id.IsPrimaryKey);
            // The lookup by entity name and field name yields the field that sits at the Quantity
            // index.
            Assert.AreEqual((int)OrderDetailFieldIndex.Quantity, EntityFieldFactory.Create("OrderDetailEntity", "Quantity").FieldIndex);
            Assert.AreSame(InheritanceInfoProviderSingleton.GetInstance(), InheritanceInfoProviderSingleton.GetInstance());

            // Default values per type: string gives an empty string rather than null, Guid gives
            // Guid.Empty, and byte[] gives an empty array. char gives null.
            Assert.AreEqual(string.Empty, TypeDefaultValue.GetDefaultValue(typeof(string)));
            Assert.AreEqual(Guid.Empty, new TypeDefaultValue().DefaultValue(typeof(Guid)));
            Assert.AreEqual(0, ((byte[])TypeDefaultValue.GetDefaultValue(typeof(byte[]))).Length);
            Assert.IsNull(TypeDefaultValue.GetDefaultValue(typeof(char)));
        }

        [TestMethod]
        public void TestLinqAndQueryElements()
        {
            // The queries read what was saved through the adapter.
            DataAccessAdapterBase adapter = new DataAccessAdapterBase();
            OrderDetailEntity saved = new OrderDetailEntity(Guid.NewGuid()) { Quantity = 2, Price = 4.5m };
            Assert.IsTrue(adapter.SaveEntity(saved, false, false));
            LinqMetaData metaData = new LinqMetaData(adapter);
            // The saved row has Quantity 2, which is greater than 1, and the same Id, so it
            // matches. Single throws on zero or several results, so this also proves there is
            // exactly one match.
            Assert.AreEqual(4.5m, metaData.OrderDetail.Where(o => o.Id == saved.Id && o.Quantity > 1).Select(o => o.Price).Single());
            Assert.IsInstanceOfType(metaData.GetQueryableForEntity((int)EntityType.OrderDetailEntity), typeof(DataSource2<OrderDetailEntity>));
            Assert.IsNull(metaData.GetQueryableForEntity(99));

            ElementCreator creator = new ElementCreator();
            IEntityFactory2 factory = EntityFactoryFactory.GetFactory(typeof(OrderDetailEntity));
            Assert.AreSame(factory, creator.GetFactory((int)EntityType.OrderDetailEntity));
            Assert.AreSame(factory, creator.GetFactory(typeof(OrderDetailEntity)));
            Assert.AreSame(InheritanceInfoProviderSingleton.GetInstance(), creator.ObtainInheritanceInfoProviderInstance());

            // The two entity names must match exactly. With the lowercase name below, the same
            // kind of call throws ArgumentException.
            IDynamicRelation relation = creator.CreateDynamicRelation("OrderDetailEntity", JoinHint.Left, "OrderDetailEntity", "a", "b", null);
            Assert.IsInstanceOfType(relation.LeftOperand, typeof(OrderDetailEntity));
            Assert.IsInstanceOfType(relation.RightOperand, typeof(OrderDetailEntity));
            Assert.AreEqual(JoinHint.Left, relation.JoinType);
            Assert.AreEqual("b", relation.AliasRightOperand);
            DerivedTableDefinition table = new DerivedTableDefinition(creator.CreateResultsetFields(1), "d");
            // A relation built from a derived table alone puts that table on the left and leaves
            // the right operand null.
            Assert.AreSame(table, creator.CreateDynamicRelation(table).LeftOperand);
            Assert.IsNull(creator.CreateDynamicRelation(table).RightOperand);
            Assert.AreEqual("x", creator.CreateDynamicRelation(table, JoinHint.Inner, "OrderDetailEntity", "x", null).AliasRightOperand);
            Assert.Throws<ArgumentException>(() => creator.CreateDynamicRelation(table, JoinHint.Inner, "orderDetailEntity", "x", null));

            // Resultset fields keep their fields through a binary round trip.
            IEntityFields2 resultset = creator.CreateResultsetFields(2);
            resultset[0] = OrderDetailFields.Price;
            resultset[1] = OrderDetailFields.Quantity;
            // The copy is a separate object, yet it keeps both the count and the name of each
            // field.
            IEntityFields2 copy = Helpers.CloneObject(resultset);
            Assert.AreEqual(2, copy.Count);
            Assert.AreEqual("Quantity", copy[1].Name);

            OrderDetailEntity entity = new OrderDetailEntity(Guid.NewGuid());
            EntityCollection<OrderDetailEntity> collection = (EntityCollection<OrderDetailEntity>)factory.CreateEntityCollection();
            collection.Add(entity);
            collection.Add(entity);
            // Adding the same instance twice leaves one entry in the collection.
            Assert.AreEqual(1, collection.Count);
            Assert.AreSame(factory, collection.EntityFactoryToUse);
            // Building a collection from a list keeps the same instance, not a copy.
            Assert.AreSame(entity, new EntityCollection<OrderDetailEntity>(new List<OrderDetailEntity> { entity })[0]);
            EntityCollection nonGeneric = new EntityCollection(factory);
            nonGeneric.Add(entity);
            // The round trip keeps the entity's Id. Single also requires the copied collection to
            // hold exactly one entity.
            Assert.AreEqual(entity.Id, Helpers.CloneObject(nonGeneric).Cast<OrderDetailEntity>().Single().Id);

            // OrderDetail has no relations at any level: the static set, the instance set, the
            // per-field set and the supertype are all empty.
            Assert.AreEqual(0, OrderDetailEntity.Relations.GetAllRelations().Count);
            Assert.AreEqual(0, entity.GetAllRelations().Count);
            Assert.AreEqual(0, OrderDetailEntity.GetRelationsForField("Id").Count);
            Assert.IsNull(new OrderDetailRelations().GetSuperTypeRelation());
        }
    }
}
