/*
 * Tests GraphExporter, which turns entity graphs into a DataSet. Each entity type gets a table,
 * linked by "Parent-Child" relations on ObjectID columns; named flattened tables join related
 * entities into one row with Type_Field columns. The first test covers whole-graph export,
 * flattened tables with automatic and explicit join order, an empty export and the written XML
 * schema. The second covers OnlyIncludeKeyFields and an empty child collection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using SD.LLBLGen.Pro.ORMSupportClasses;
using TorleVio.Framework.LLBLGen.Graphs;
using TorleVio.Tests.Entities.EntityClasses;
using TorleVio.Tests.Entities.HelperClasses;

namespace TorleVio.Tests.Export
{
	[TestClass]
	public class ExportTests
	{
		/// <summary>An order related to its customer through a relation on a field that is not a
		/// foreign key, so with OnlyIncludeKeyFields that field is not exported.</summary>
		[Serializable]
		public class ReferenceOrderEntity : OrderEntity
		{
			/// <summary>
			/// Returns a single relation; the test sets the order's Reference to the customer's
			/// Name ("C") so the field pair lines up.
			/// </summary>
			public override List<IEntityRelation> GetAllRelations()
			{
				EntityRelation relation = new EntityRelation(RelationType.ManyToOne, "Customer", false);
				relation.AddEntityFieldPair(FieldInfoProvider.Field("CustomerEntity", "Name"), FieldInfoProvider.Field("OrderEntity", "Reference"));
				return new List<IEntityRelation> { relation };
			}
		}

		// G6
		[TestMethod]
		public void ExportAsDataSet_GivesTablesRelationsFlattenedTablesAndSchema()
		{
			var customer = new CustomerEntity { Name = "C" };
			var o1 = new OrderEntity { Reference = "O1", Customer = customer };
			var o2 = new OrderEntity { Reference = "O2", Customer = customer };
			new OrderLineEntity { Product = "P1", Order = o1 };
			new OrderLineEntity { Product = "P2", Order = o1 };
			var exporter = new GraphExporter();
			// Starting from o2 the whole connected graph is exported. That is why the customer has
			// two child orders and o1's lines appear, although o2 has none.
			exporter.AddEntireGraph(o2);
			// "Lines" receives three sources that reach the same lines, yet it ends with one row
			// per line (two), not one per add.
			exporter.AddFlattened("Lines", o1.OrderLines);
			exporter.AddFlattened("Lines", customer.Orders);
			exporter.AddFlattened("Lines", customer);
			exporter.AddFlattened("Orders", customer);
			exporter.AddFlattened("Orders", customer.Orders);
			// With the join order set to OrderCustomer, each order row is extended with its
			// customer's columns.
			exporter.SetFlattenedJoinOrder("Orders", new List<IEntityRelation> { EntityRelations.OrderCustomer });

			DataSet ds = exporter.ExportAsDataSet();

			Assert.AreEqual(2, ds.Tables["Customer"].Rows[0].GetChildRows("Customer-Order").Length);
			// Rows.Find needs a primary key, so ObjectID is the Order table's key here.
			DataRow[] lines = ds.Tables["Order"].Rows.Find(o1.ObjectID).GetChildRows("Order-OrderLine");
			CollectionAssert.AreEquivalent(new[] { "P1", "P2" }, new[] { lines[0]["Product"], lines[1]["Product"] });
			// Auto join order: from the most detailed table (OrderLine) up through Order to Customer.
			Assert.AreEqual(2, ds.Tables["Lines"].Rows.Count);
			foreach (DataRow row in ds.Tables["Lines"].Rows)
			{
				Assert.AreEqual("O1", row["Order_Reference"]);
				Assert.AreEqual("C", row["Customer_Name"]);
			}
			Assert.AreEqual(2, ds.Tables["Orders"].Rows.Count);
			Assert.AreEqual("C", ds.Tables["Orders"].Rows[1]["Customer_Name"]);
			// Exporting under the name "Empty" with the flag set gives every table with no rows.
			foreach (DataTable table in exporter.ExportAsDataSet("Empty", true).Tables)
				Assert.AreEqual(0, table.Rows.Count, table.TableName);

			string path = Path.GetTempFileName();
			exporter.WriteXMLSchemaDefinition(path);
			var schema = new DataSet();
			schema.ReadXmlSchema(path);
			File.Delete(path);
			// The five tables are the three entity tables plus "Lines" and "Orders". The two
			// relations link Customer to Order and Order to OrderLine.
			Assert.AreEqual("EntityGraph1", schema.DataSetName);
			Assert.AreEqual(5, schema.Tables.Count);
			Assert.AreEqual(2, schema.Relations.Count);
			// A child table holds its parent's key in a column named after the parent type plus
			// "ObjectID".
			Assert.IsTrue(schema.Tables["OrderLine"].Columns.Contains("OrderObjectID"));
		}

		[TestMethod]
		public void ExportAsDataSet_KeyFieldsOnly_ObjectIdColumnsRelateAndEmptyCollectionGivesEmptyTable()
		{
			var customer = new CustomerEntity { Name = "C" };
			var order = new ReferenceOrderEntity { Reference = "C", Customer = customer };
			var exporter = new GraphExporter { OnlyIncludeKeyFields = true };
			exporter.Add(customer);
			exporter.Add(order);
			exporter.Add(order.OrderLines);

			DataSet ds = exporter.ExportAsDataSet();

			DataTable orders = ds.Tables["Order"];
			// Reference is left out even though the relation pairs on it, because it is not a key
			// field.
			Assert.IsFalse(orders.Columns.Contains("Reference"));
			// The parent key column is placed last in the table.
			Assert.AreEqual(orders.Columns.Count - 1, orders.Columns["CustomerObjectID"].Ordinal);
			Assert.AreEqual(customer.ObjectID, orders.Rows[0].GetParentRow("Customer-Order")["ObjectID"]);
			// The empty collection is exported through a placeholder entity that is not added to it.
			Assert.AreEqual(0, ds.Tables["OrderLine"].Rows.Count);
			Assert.IsTrue(ds.Tables["OrderLine"].Columns.Contains("OrderObjectID"));
			// Exporting the empty collection leaves it empty.
			Assert.AreEqual(0, order.OrderLines.Count);
		}
	}
}
