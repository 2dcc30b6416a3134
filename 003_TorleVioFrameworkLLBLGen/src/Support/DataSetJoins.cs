using System;
using System.Collections.Generic;
using System.Data;

namespace TorleVio.Framework.Support
{
    /// <summary>
    /// Joins the related tables of a DataSet into one flat table, along its DataRelations.
    /// </summary>
    public static class DataSetJoins
    {
        /// <summary>
        /// Starts at the most detailed table (one that is parent of no other table), then takes every
        /// relation that reaches a table not yet joined, parents before children, until no table is
        /// left to reach. The first relation has the start table as its child.
        /// </summary>
        public static IList<DataRelation> GetAutoFlattenedJoinOrder(DataSet myDataSet)
        {
            List<DataRelation> joinOrder = new List<DataRelation>();
            if (myDataSet.Tables.Count == 0) return joinOrder;
            DataTable startTable = null;
            foreach (DataTable t in myDataSet.Tables)
            {
                if (startTable == null && t.ChildRelations.Count == 0 && t.ParentRelations.Count > 0) startTable = t;
            }
            foreach (DataRelation r in myDataSet.Relations)
            {
                if (startTable == null && r.ChildTable != r.ParentTable) startTable = r.ChildTable;
            }
            if (startTable == null) startTable = myDataSet.Tables[0];

            List<DataTable> joinedTables = new List<DataTable>() { startTable };
            bool added = true;
            while (added)
            {
                added = false;
                // Parents first: a parent adds columns to each row, while children add rows.
                foreach (bool toParent in new bool[] { true, false })
                {
                    foreach (DataRelation r in myDataSet.Relations)
                    {
                        DataTable knownTable = toParent ? r.ChildTable : r.ParentTable;
                        DataTable newTable = toParent ? r.ParentTable : r.ChildTable;
                        if (joinedTables.Contains(knownTable) && !joinedTables.Contains(newTable))
                        {
                            joinOrder.Add(r);
                            joinedTables.Add(newTable);
                            added = true;
                        }
                    }
                    if (added) break;
                }
            }
            return joinOrder;
        }

        /// <summary>
        /// Starts from the child table of the first relation (the first table when there is none) and
        /// joins each relation's other table in turn: a parent row beside each row, or one row for
        /// each child row. Rows without a match are kept with empty columns (a left join). Each
        /// column is named "Table_Column".
        /// </summary>
        public static DataTable FlattenDataSet(DataSet myDataSet, string myFlatTableName, IList<DataRelation> myJoinOrder)
        {
            DataTable startTable = myJoinOrder.Count > 0 && myJoinOrder[0] != null ? myJoinOrder[0].ChildTable : myDataSet.Tables[0];
            List<DataTable> tables = new List<DataTable>() { startTable };
            List<DataRow[]> rows = new List<DataRow[]>();
            foreach (DataRow r in startTable.Rows)
            {
                rows.Add(new DataRow[] { r });
            }

            foreach (DataRelation relation in myJoinOrder)
            {
                if (relation == null) throw new ArgumentException("The join order holds a relation that is not in the DataSet.");
                int childSlot = tables.IndexOf(relation.ChildTable);
                int parentSlot = tables.IndexOf(relation.ParentTable);
                bool toParent = childSlot >= 0 && parentSlot < 0;
                if (!toParent && !(parentSlot >= 0 && childSlot < 0))
                    throw new ArgumentException("Relation " + relation.RelationName + " does not join a new table to the tables joined before it.");
                tables.Add(toParent ? relation.ParentTable : relation.ChildTable);

                List<DataRow[]> joinedRows = new List<DataRow[]>();
                foreach (DataRow[] row in rows)
                {
                    DataRow knownRow = row[toParent ? childSlot : parentSlot];
                    List<DataRow> matches = new List<DataRow>();
                    if (knownRow != null && toParent && knownRow.GetParentRow(relation) != null) matches.Add(knownRow.GetParentRow(relation));
                    if (knownRow != null && !toParent) matches.AddRange(knownRow.GetChildRows(relation));
                    if (matches.Count == 0) matches.Add(null);
                    foreach (DataRow match in matches)
                    {
                        DataRow[] joinedRow = new DataRow[tables.Count];
                        row.CopyTo(joinedRow, 0);
                        joinedRow[tables.Count - 1] = match;
                        joinedRows.Add(joinedRow);
                    }
                }
                rows = joinedRows;
            }

            DataTable flatTable = new DataTable(myFlatTableName);
            foreach (DataTable t in tables)
            {
                foreach (DataColumn c in t.Columns)
                {
                    flatTable.Columns.Add(t.TableName + "_" + c.ColumnName, c.DataType);
                }
            }
            foreach (DataRow[] row in rows)
            {
                DataRow flatRow = flatTable.NewRow();
                int i = 0;
                for (int slot = 0; slot < tables.Count; slot++)
                {
                    foreach (DataColumn c in tables[slot].Columns)
                    {
                        flatRow[i++] = row[slot] == null ? DBNull.Value : row[slot][c];
                    }
                }
                flatTable.Rows.Add(flatRow);
            }
            return flatTable;
        }
    }
}
