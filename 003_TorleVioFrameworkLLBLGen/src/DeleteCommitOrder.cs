using System.Collections.Generic;
using System.Linq;
using SD.LLBLGen.Pro.ORMSupportClasses;
using TorleVio.Framework.LLBLGen.Containers;

namespace TorleVio.Framework.LLBLGen
{
    /// <summary>
    /// Orders entities for deletion so rows in child tables are deleted before their parents.
    /// </summary>
    public class DeleteCommitOrder
    {
        private IList<IEntityCore> OrderedList;
        private IList<IEntityCore> EntitiesToDelete;
        private List<System.Data.DataTable> CommittedTables;

        public void AddDeletesToWork(IUnitOfWorkContainer work, IList<IEntityCore> entitiesToDelete)
        {
            // sort on processing order
            foreach (IEntityCore entity in GetCommitOrder(entitiesToDelete))
            {
                work.AddForDelete(entity);
            }
        }

        /// <summary>
        /// Builds a key-only data set of the entities and repeatedly takes tables whose child
        /// tables are all done. A table's relation to itself does not hold it back; when a cycle
        /// among tables leaves none ready, the first remaining table is taken.
        /// </summary>
        public IList<IEntityCore> GetCommitOrder(IList<IEntityCore> entitiesToDelete)
        {
            OrderedList = new List<IEntityCore>();
            CommittedTables = new List<System.Data.DataTable>();
            EntitiesToDelete = entitiesToDelete;

            // build graph from root entity
            Graphs.GraphExporter exporter = new Graphs.GraphExporter();
            // Key fields are enough to find the relations between tables and keep the exported set
            // small.
            exporter.OnlyIncludeKeyFields = true;

            // Create graph of selected entities
            for (int i = 0; i < EntitiesToDelete.Count; i++)
            {
                IEntityCore child = EntitiesToDelete[i];
                exporter.Add(child);
            }

            // get the DataSet
            System.Data.DataSet dS = exporter.ExportAsDataSet("SomeDataSet", true);
            

            while (CommittedTables.Count < dS.Tables.Count )
            {
                int committedBefore = CommittedTables.Count;
                bool flagCurrentTypeForCommit = false;
                //Go through each table in the dataSource
                foreach (System.Data.DataTable tbl in dS.Tables)
                {
                    //if we have not already committed the datatable
                    if(!CommittedTables.Contains(tbl))
                    {
                        // Assume the table is ready until an uncommitted child table is found.
                        flagCurrentTypeForCommit = true;

                        //if the current datatable has any child tables
                        if (tbl.ChildRelations.Count > 0)
                        {
                            //go through each of the child tables, and make sure that they have been committed.
                            foreach (System.Data.DataRelation rel in tbl.ChildRelations)
                            {
                                System.Data.DataTable childTable  = rel.ChildTable;

                                //if we have not committed the childTable....don't commit our datatable yet.
                                if (childTable != tbl && !CommittedTables.Contains(childTable))  flagCurrentTypeForCommit = false;

                            }
                        }

                        if(flagCurrentTypeForCommit)
                        {
                            //if we pass, commit by naming convention
                            CommitByEntityType(tbl.TableName);
                            // Tables taken in this pass count at once, so a parent can follow its
                            // children within the same pass.
                            CommittedTables.Add(tbl);
                        }
                    }
                }

                // Tables that wait on each other in a cycle can never all be ready.
                if (CommittedTables.Count == committedBefore)
                {
                    System.Data.DataTable firstLeft = dS.Tables.Cast<System.Data.DataTable>().First(t => !CommittedTables.Contains(t));
                    CommitByEntityType(firstLeft.TableName);
                    CommittedTables.Add(firstLeft);
                }
            }

            return OrderedList;
        }

        /// <summary>
        /// Entities match tables by entity name minus "Entity"; an entity whose name does not map
        /// to an exported table is never added to the result.
        /// </summary>
        private void CommitByEntityType(string DataTableName)
        {
            for (int i = 0; i < EntitiesToDelete.Count; i++)
            {
                IEntityCore child = EntitiesToDelete[i];


                IEntityFactoryCore factory = LLBLGenCommon.GetEntityFactoryCore(child);

                // Replace removes every occurrence of "Entity" in the name, not only a trailing
                // one.
                if (factory.ForEntityName.Replace("Entity","") == DataTableName)
                {
                    OrderedList.Add( child);
                }
            }
        }
    }
}
