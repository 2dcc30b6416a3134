using System;
using System.Collections.Generic;
using System.Data;
using SD.LLBLGen.Pro.ORMSupportClasses;
using TorleVio.Framework.LLBLGen.Containers;

namespace TorleVio.Framework.LLBLGen.Graphs
{
    /// <summary>
    /// Moves the data store (generally a graph made of entities) into a different format
    /// </summary>
    public class GraphExporter
    {
        private List<IEntityCollectionCore> myEntityCollections = new List<IEntityCollectionCore>();
        /// <summary>
        /// Flat table name mapped to the collections joined into that one table.
        /// </summary>
        private Dictionary<string, IList<IEntityCollectionCore>> myFlattenedTables = new Dictionary<string,IList<IEntityCollectionCore>>();
        /// <summary>
        /// Flat table name mapped to an explicit join order. When a name has no entry, the join
        /// order is found automatically.
        /// </summary>
        private Dictionary<string, IList<IEntityRelation>> myFlattenedJoinOrder = new Dictionary<string, IList<IEntityRelation>>();

        #region Output Settings
        /// <summary>
        /// The relationships between entities are based on the keys and FKs of the mapped database.
        /// If set to TRUE, then only keys and FK fields will end up in the DataSet.  If FALSE, then
        /// All fields of the entity are exported
        /// </summary>
        public bool OnlyIncludeKeyFields = false;
        /// <summary>
        /// If set to TRUE, DataRelations are created between the exported tables, based on the
        /// relations of the entities.
        /// </summary>
        public bool BuildDataRelations = true;
        /// <summary>
        /// This setting is never read in this class: exceptions from adding a DataRelation are
        /// always rethrown.
        /// </summary>
        public bool IgnoreDataRelationExceptions = false;
        /// <summary>
        /// When true, relations join on the in-memory "ObjectID" column and on
        /// "&lt;MappedFieldName&gt;ObjectID" columns rather than the mapped PK and FK fields.
        /// </summary>
        public bool UseObjectIDsAsForeignKeys = true;
        public bool IncludeCalculatedFields = true;
        #endregion

        /// <summary>
        /// Adds the entire "graph" of entities related to the given entity.  This is
        /// always a safe thing to do, as all entities are found and automatically added
        /// from ANY entity in a hierarchy
        /// </summary>
        public void AddEntireGraph(IEntityCore myRootEntity)
        {
            // Don't bother looking for relationships, all the entities are in this collection
            foreach (IEntityCore entity in LLBLGenCommon.GetEntitiesInGraph(myRootEntity))
            {
                Add(entity);
            }
        }
        /// <summary>
        /// Adds the entire "graph" of entities related to the given entity.  This is
        /// always a safe thing to do, as all entities are found and automatically added
        /// from ANY entity in a hierarchy
        /// </summary>
        public void AddEntireGraph(IEntityCollectionCore myEntityCollection)
        {
            // Don't bother looking for relationships, all the entities are in this collection
            foreach (IEntityCore entity in LLBLGenCommon.GetEntitiesInGraph(myEntityCollection))
            {
                Add(entity);
            }
        }
        /// <summary>
        /// Simply adds this particular entity to the list
        /// </summary>
        public void Add(IEntityCore myEntity)
        {
            if (myEntity == null) return;
            // The single entity is wrapped in a collection of its own type, so the export merges
            // it with others of that type.
            IEntityCollectionCore ecc = LLBLGenCommon.CreateEntityCollectionCore(myEntity);
            Framework.LLBLGen.Helpers.CollectionHelper.Add(ecc, myEntity);
            myEntityCollections.Add(ecc);
        }
        public void Add<TEntity>(TEntity myEntity)
            where TEntity : class, IEntityCore
        {
            if (myEntity != null)
            {
                Add((IEntityCore)myEntity);
            }
            else
            {
                Type entityType = typeof(TEntity);
                // A null typed only as IEntityCore gives no concrete type to build an empty
                // collection from. For a concrete TEntity, the empty collection still yields a
                // table with that entity's columns.
                if (entityType.Name.EndsWith("IEntityCore"))
                {
                    throw new Exception("Why was a Null Entity added for Exporting, without a strong type?");
                }
                IEntityCollectionCore ecc = LLBLGenCommon.CreateEntityCollectionCore(entityType);
                myEntityCollections.Add(ecc);
            }
        }
        /// <summary>
        /// Adds (requires an EntityCollection to be included in your entity view which has
        /// that related entity relation set to be auto-prefetched)
        /// </summary>
        public void Add(IEntityView myEntityView, IEntityRelation myRelatedEntityRelation)
        {
            Add(myEntityView.RelatedCollection, myRelatedEntityRelation, true);
        }
        public void Add(IEntityView2 myEntityView, IEntityRelation myRelatedEntityRelation)
        {
            Add(myEntityView.RelatedCollection, myRelatedEntityRelation, true);
        }
        public void Add(IEntityCollectionCore myEntityCollection, IEntityRelation myRelatedEntityRelation)
        {
            Add(myEntityCollection, myRelatedEntityRelation, true);
        }
        /// <summary>
        /// Adds an entire graph of entities, following the given related entity relation from each one.
        /// </summary>
        /// <param name="RequirePrefetch">If true, and the related entities were not prefetched
        /// in the entity view, an exception is thrown.  If false, nothing will be returned</param>
        public void Add(IEntityCollectionCore myEntityCollection, IEntityRelation myRelatedEntityRelation, bool RequirePrefetch)
        {
            IEntityCore relatedEntity;
            IEntityCollectionCore relatedCollection;
            // A "MyParent" relation gives one parent entity per item; any other relation gives a
            // child collection. Related entities reached through several items are added several
            // times, and the export merges them by type.
            if (LLBLGenCommon.GetSimpleRelationType(myRelatedEntityRelation) == LLBLGenCommon.SimpleRelationType.MyParent)
            {
                foreach (IEntityCore ec in myEntityCollection)
                {
                    relatedEntity = LLBLGenCommon.GetRelatedEntity(ec, myRelatedEntityRelation, RequirePrefetch);
                    Add(relatedEntity);
                }
            }
            else
            {
                foreach (IEntityCore ec in myEntityCollection)
                {
                    relatedCollection = LLBLGenCommon.GetRelatedEntityCollection(ec, myRelatedEntityRelation, RequirePrefetch);
                    Add(relatedCollection);
                }
            }
        }
        public void Add(IEntityCollectionCore myEntityCollection)
        {
            myEntityCollections.Add(myEntityCollection);
        }
        public void Add(IEntityView myEntityView)
        {
            myEntityCollections.Add(myEntityView.ToEntityCollection());
        }
        public void Add(IEntityView2 myEntityView)
        {
            myEntityCollections.Add(myEntityView.ToEntityCollection());
        }
        /// <summary>
        /// Flattens the given single table using a name that you specify
        /// </summary>
        public void AddFlattened(string myFlatTableName, IEntityCore myEntity)
        {
            // Create temp entity collection holding 1 object
            IEntityCollectionCore ecc = LLBLGenCommon.CreateEntityCollectionCore(myEntity);
            Framework.LLBLGen.Helpers.CollectionHelper.Add(ecc, myEntity);
            AddFlattened(myFlatTableName, ecc);
        }
        /// <summary>
        /// Flattens the given table using a name that you specify
        /// </summary>
        public void AddFlattened(string myFlatTableName, IEntityCollectionCore myEntityCollection)
        {
            if (!myFlattenedTables.ContainsKey(myFlatTableName))
                myFlattenedTables.Add(myFlatTableName, new List<IEntityCollectionCore>());
            myFlattenedTables[myFlatTableName].Add(myEntityCollection);
        }
        /// <summary>
        /// Flattens the given table using a name that you specify
        /// </summary>
        public void AddFlattened(string myFlatTableName, IEntityView myEntityView)
        {
            AddFlattened(myFlatTableName, myEntityView.ToEntityCollection());
        }
        public void AddFlattened(string myFlatTableName, IEntityView2 myEntityView)
        {
            AddFlattened(myFlatTableName, myEntityView.ToEntityCollection());
        }
        /// <summary>
        /// To make it easier, this supports a simple feature which only takes EntityRelations that
        /// are related to the PK/FK fields.
        /// </summary>
        /// <param name="myFlatTableName">The name of your table that contains data from lots of sources</param>
        /// <param name="argJoinOrderEntityTypes">Entity Tables in order, from what table you want to "flatten" (eg Order), to the next JOIN (eg. Customer), etc.</param>
        public void SetFlattenedJoinOrder(string myFlatTableName, IList<IEntityRelation> argJoinOrderEntityTypes)
        {
            if (!myFlattenedJoinOrder.ContainsKey(myFlatTableName))
            {
                myFlattenedJoinOrder.Add(myFlatTableName, argJoinOrderEntityTypes);
            }
            else
            {
                myFlattenedJoinOrder[myFlatTableName] = argJoinOrderEntityTypes;
            }
        }
        /// <summary>
        /// Writes the schema to the filename given
        /// </summary>
        public void WriteXMLSchemaDefinition(string myFileName)
        {
            WriteXMLSchemaDefinition(myFileName, "EntityGraph1");
        }
        /// <summary>
        /// Writes the schema to the filename given
        /// </summary>
        public void WriteXMLSchemaDefinition(string myFileName, string DataSetName)
        {
            // The data is exported only to be thrown away: ReturnEmptyDataTables keeps the columns
            // and relations but clears the rows, so the file holds the schema only.
            DataSet ds = ExportAsDataSet(DataSetName, true);
            ds.WriteXmlSchema(myFileName);
        }
        /// <summary>
        /// Order: Relations, Flattened Tables, Normal Tables
        /// Exports the stored data into a generic data structure of System.Data.DataSet
        /// </summary>
        public DataSet ExportAsDataSet()
        {
            return ExportAsDataSet("EntityGraph1");
        }
        /// <summary>
        /// Order: Relations, Flattened Tables, Normal Tables
        /// Exports the stored data into a generic data structure of System.Data.DataSet
        /// </summary>
        public DataSet ExportAsDataSet(string DataSetName)
        {
            return ExportAsDataSet(DataSetName, false);
        }
        /// <summary>
        /// Order: Relations, Flattened Tables, Normal Tables
        /// Exports the stored data into a generic data structure of System.Data.DataSet
        /// </summary>
        public DataSet ExportAsDataSet(string DataSetName, bool ReturnEmptyDataTables)
        {
            DataSet ds = new DataSet(DataSetName);
            // Collections are merged by entity type, so several Add calls for the same type end up
            // in one table. Without that merge, Tables.Add would throw on the duplicate table
            // name.
            Dictionary<string, IEntityCollectionCore> allEntityTypesAndCollections = LLBLGenCommon.CompactEntitiesIntoEntityCollectionsByEntityType(myEntityCollections);
            foreach (IEntityCollectionCore ecc in allEntityTypesAndCollections.Values)
            {
                DataTable dt = ExportEntityCollectionToDataTable(ecc);
                ds.Tables.Add(dt);
            }
            // After adding all, or after filling in relations, clear all rows.  This allows the schema to
            // be properly exported, and also be used as an import file...
            if (ReturnEmptyDataTables)
            {
                foreach (DataTable dt in ds.Tables)
                {
                    dt.Rows.Clear();
                }
            }
            // This runs after all tables are added, because a relation needs both its parent and
            // its child table to be present.
            CreateRelations(ds, allEntityTypesAndCollections);
            // Each flattened table is built in its own DataSet, with its own relations, and only
            // the single joined table is added to the result. Its name must not clash with an
            // entity table name, or Tables.Add throws.
            foreach (string flatName in myFlattenedTables.Keys)
            {
                DataSet flatDataSet = new DataSet();
                Dictionary<string, IEntityCollectionCore> dictionary = LLBLGenCommon.CompactEntitiesIntoEntityCollectionsByEntityType(myFlattenedTables[flatName]);
                foreach (IEntityCollectionCore ecc in dictionary.Values)
                {
                    DataTable dt = ExportEntityCollectionToDataTable(ecc);
                    flatDataSet.Tables.Add(dt);
                }
                // Assign the relations
                CreateRelations(flatDataSet, dictionary);
                // Determine the flattening order of tables
                IList<DataRelation> orderOfJoins = new List<DataRelation>();
                if (myFlattenedJoinOrder.ContainsKey(flatName))
                {
                    foreach (IEntityRelation myRelation in myFlattenedJoinOrder[flatName])
                    {
                        DataRelation d = GetDataRelationFromEntityRelation(flatDataSet, myRelation);
                        orderOfJoins.Add(d);
                    }
                }
                else
                {
                    orderOfJoins = Framework.Support.DataSetJoins.GetAutoFlattenedJoinOrder(flatDataSet);
                }
                // Perform the flattening
                DataTable flatTable = Framework.Support.DataSetJoins.FlattenDataSet(flatDataSet, flatName, orderOfJoins);
                if (ReturnEmptyDataTables) flatTable.Rows.Clear();
                ds.Tables.Add(flatTable);
            }
            return ds;
        }
        private void ClearMissingForeignKeys(DataColumn ParentColumn, DataColumn ChildColumn)
        {
            bool foundParent;
            foreach (DataRow cr in ChildColumn.Table.Rows)
            {
                foundParent = false;
                foreach (DataRow pr in ParentColumn.Table.Rows)
                {
                    object parentVal = pr[ParentColumn];
                    object childVal = cr[ChildColumn];
                    // Rows where either side is DBNull never count as a match, so a null FK ends
                    // up treated as "no parent" and is written back as DBNull. The check costs
                    // child rows × parent rows.
                    if (!object.ReferenceEquals(parentVal, System.DBNull.Value) && !object.ReferenceEquals(childVal, System.DBNull.Value))
                    {
                        if (object.Equals(parentVal, childVal)) foundParent = true;
                    }
                }
                if (!foundParent)
                {
                    ChildColumn.AllowDBNull = true;
                    cr[ChildColumn] = System.DBNull.Value;
                }
            }
        }
        private void RemoveRelations(DataSet myDataSet)
        {
            // Remove relationships, if they exist
            foreach (DataTable dt in myDataSet.Tables)
            {
                dt.ParentRelations.Clear();
                dt.ChildRelations.Clear();
            }
            while (myDataSet.Relations.Count > 0)
            {
                myDataSet.Relations.Remove(myDataSet.Relations[0]);
            }
        }
        private void CreateRelations(DataSet myDataSet, Dictionary<string, IEntityCollectionCore> myDictionary)
        {
            if (!BuildDataRelations) return;
            // Any existing relations are dropped first, so calling this again rebuilds the
            // relations rather than adding them twice.
            RemoveRelations(myDataSet);
            foreach (string entityType in myDictionary.Keys)
            {
                IEntityCollectionCore ecc = myDictionary[entityType];
                // Check for each entity type, which relations define this type, 
                // as being the child.  For that child entity type, a parent relationship
                // will then be defined
                IList<IEntityRelation> childRelations = LLBLGenCommon.GetAllRelations(ecc);
                foreach (IEntityRelation relation in childRelations)
                {
                    DataTable parentTable = GetParentTableFromRelation(myDataSet, relation);
                    DataTable childTable = GetChildTableFromRelation(myDataSet, relation);
                    // Relations to entity types that have no table in this DataSet are skipped.
                    // This is normal for flattened sets, which hold only some of the types.
                    if ((childTable == null) || (parentTable == null)) continue;
                    DataRelation dr = CreateDataRelation(myDataSet, relation);
                    bool add = false;
                    if (dr != null)
                    {
                        add = true;
                        // Do not add the same relation twice to the same 2 tables!
                        foreach (DataRelation drCheck in parentTable.ChildRelations)
                        {
                            // Only the first column of each relation is compared, which is enough
                            // because every relation built here has a single column. Duplicates
                            // come up when both entity types report the same relation.
                            if (object.ReferenceEquals(drCheck.ChildColumns[0], dr.ChildColumns[0]) && object.ReferenceEquals(drCheck.ParentColumns[0], dr.ParentColumns[0]))
                            {
                                add = false;
                            }
                        }
                    }
                    if (add)
                    {
                        try
                        {
                            myDataSet.Relations.Add(dr);
                        }
                        catch (Exception exc)
                        {
                            throw new Exception("Attempting to fix relationship failed!  Could not create DataRelation for: " + childTable.TableName + "." + dr.ChildColumns[0].ColumnName + " -> " + parentTable.TableName + "." + dr.ParentColumns[0].ColumnName, exc);
                        }
                    }
                }
            }
        }
        private DataRelation GetDataRelationFromEntityRelation(DataSet myDataSet, IEntityRelation myRelation)
        {
            DataColumn dcParent = GetParentDataColumnFromRelation(myDataSet, myRelation);
            DataColumn dcChild = GetChildDataColumnFromRelation(myDataSet, myRelation);
            // Returns null when a column is missing or no DataRelation exists, for example when
            // BuildDataRelations is false. That null is still added to the join order passed to
            // FlattenDataSet.
            if (dcChild == null || dcParent == null) return null;
            foreach (DataRelation dr in myDataSet.Relations)
            {
                if (object.ReferenceEquals(dr.ChildColumns[0], dcChild) && object.ReferenceEquals(dr.ParentColumns[0], dcParent))
                {
                    return dr;
                }
            }
            return null;
        }
        private DataTable GetParentTableFromRelation(DataSet myDataSet, IEntityRelation myRelation)
        {
            string parentName = LLBLGenCommon.GetEntityNameOfPrimaryKey(myRelation).Replace("Entity", "");
            return myDataSet.Tables[parentName];
        }
        private DataTable GetChildTableFromRelation(DataSet myDataSet, IEntityRelation myRelation)
        {
            string childName = LLBLGenCommon.GetEntityNameOfForeignKey(myRelation).Replace("Entity", "");
            return myDataSet.Tables[childName];
        }
        private DataColumn GetParentDataColumnFromRelation(DataSet myDataSet, IEntityRelation myRelation)
        {
            string parentKeyName = null;
            if (UseObjectIDsAsForeignKeys)
            {
                parentKeyName = "ObjectID";
            }
            else
            {
                parentKeyName = LLBLGenCommon.GetPrimaryKeyFieldName(myRelation);
            }
            DataTable parentTable = GetParentTableFromRelation(myDataSet, myRelation);
            return parentTable.Columns[parentKeyName];
        }
        private DataColumn GetChildDataColumnFromRelation(DataSet myDataSet, IEntityRelation myRelation)
        {
            string childKeyName = null;
            if (UseObjectIDsAsForeignKeys)
            {
                // This must match the column name produced in CreateForeignKeyObjectIDs: the
                // relation's MappedFieldName followed by "ObjectID".
                childKeyName = myRelation.MappedFieldName + "ObjectID";
            }
            else
            {
                childKeyName = LLBLGenCommon.GetForeignKeyFieldName(myRelation);
            }
            DataTable childTable = GetChildTableFromRelation(myDataSet, myRelation);
            return childTable.Columns[childKeyName];
        }
        /// <summary>
        /// Helper method to construct the necessary DataRelation for an EntityRelation in a particular dataset
        /// </summary>
        /// <returns>Null if the relation is not a "Parent (the many)".  Any exception on creating the Relation if the tables don't exist.</returns>
        private DataRelation CreateDataRelation(DataSet myDataSet, IEntityRelation myRelation)
        {
            // Ignore relations that are a "PK is on the other table, FK is on this table" -- those are handled when looking from the other table's side
            if (LLBLGenCommon.GetSimpleRelationType(myRelation, false) != LLBLGenCommon.SimpleRelationType.MyParent) return null;
            if (myRelation.MappedFieldName == null) return null;
            DataColumn parentColumn = GetParentDataColumnFromRelation(myDataSet, myRelation);
            DataColumn childColumn = GetChildDataColumnFromRelation(myDataSet, myRelation);
            if (parentColumn == null || childColumn == null)
            {
                throw new Exception("Could not find one or both columns! Case sensitive? Does the DataTable have ANY columns?  This can happen if no Entities were in an EntityCollection when the DataTable was generated");
            }
            // This runs before the DataRelation is made: a child value that points to no parent
            // row would break the relation's constraint. Such values are set to DBNull, and the
            // column is made nullable to allow that. This changes the exported data.
            ClearMissingForeignKeys(parentColumn, childColumn);
            string relationName = BuildRelationName(myDataSet, parentColumn.Table.TableName + "-" + childColumn.Table.TableName);
            return new DataRelation(relationName, parentColumn, childColumn);
        }
        private string BuildRelationName(DataSet myDataSet, string myDefaultRelationName)
        {
            // If the name wasn't taken, we're done
            foreach (DataRelation myRelation in myDataSet.Relations)
            {
                if (myRelation.RelationName == myDefaultRelationName)
                {
                    // If a relation already had that relation name, then make it one longer and try again.
                    return BuildRelationName(myDataSet, myDefaultRelationName + "1");
                }
            }
            return myDefaultRelationName;
        }
        private DataTable ExportAsFlattenedDataTable(string myTableName, List<IEntityCollectionCore> myAllEntityCollections)
        {
            Dictionary<string, IEntityCollectionCore> dictionary = LLBLGenCommon.CompactEntitiesIntoEntityCollectionsByEntityType(myAllEntityCollections);

            // iterate through the collections
            DataTable dt = new DataTable(myTableName);
            foreach (string entityType in dictionary.Keys)
            {
                IEntityCollectionCore ecc = dictionary[entityType];
                bool isEmpty = false;
                // If the EntityCollection is empty, then a New Entity of that type will be used instead for
                // each collection
                if (ecc.Count == 0)
                {
                    isEmpty = true;
                    IEntityCore entity = LLBLGenCommon.CreateEntity(ecc);
                    Framework.LLBLGen.Helpers.CollectionHelper.Add(ecc, entity);
                }
                if (isEmpty) dt.Rows.Clear();
            }
            return dt;
        }
        private DataTable ExportEntityCollectionToDataTable(IEntityCollectionCore myCollection)
        {
            IEntityViewContainer myContainer = LLBLGenCommon.CreateIEntityViewContainer(myCollection);

            bool isEmpty = false;
            // If the EntityCollection is empty, then a New Entity of that type will be used instead.
            if (myCollection.Count == 0)
            {
                isEmpty = true;
                IEntityCore entity = LLBLGenCommon.CreateEntity(myCollection);
                Framework.LLBLGen.Helpers.CollectionHelper.Add(myCollection, entity);
            }

            string entityName = LLBLGenCommon.GetEntityFactoryCore(myCollection).ForEntityName;
            // The table name is the factory's entity name with every "Entity" removed.
            // GetParentTableFromRelation and GetChildTableFromRelation apply the same Replace, and
            // the two must stay in step or relations will find no table.
            entityName = entityName.Replace("Entity", "");
            DataTable myTable = new DataTable(entityName);
            List<IEntityPropertyProjector> ipps = new List<IEntityPropertyProjector>();
            // The ObjectID column contains a GUID that represents the unique value of the Class in memory.
            EntityProperty entityID = new EntityProperty("ObjectID");
            ipps.Add(new EntityPropertyProjector(entityID, "ObjectID"));
            // Calculated fields are projected only for real data. A freshly created entity can
            // fail when its calculated fields are evaluated, which is the case the exception below
            // describes.
            if (!OnlyIncludeKeyFields && IncludeCalculatedFields && !isEmpty)
            {
                // Add calculated fields
                foreach (EntityProperty field in LLBLGenCommon.GetCalculatedFields(myCollection, false))
                {
                    AddPropertyProjector(new EntityPropertyProjector(new EntityProperty(field.Name), field.Name), ipps);
                }
            }
            // A fresh entity is used only to list the field definitions, so the list of columns
            // does not depend on which entity happens to come first in the collection.
            IEntityCore myEntity = LLBLGenCommon.CreateEntity(myCollection);

            foreach (IEntityFieldCore field in myEntity.Fields)
            {
                bool include = true;
                if (OnlyIncludeKeyFields && !field.IsForeignKey && !field.IsPrimaryKey) include = false;
                // AddPropertyProjector drops names already present, so an entity field that has
                // the same name as a calculated field, or as "ObjectID", is projected only once,
                // and the first one added wins.
                if (include) AddPropertyProjector(new EntityPropertyProjector(field, field.Name), ipps);
            }
            try
            {
                myContainer.CreateProjection(ipps, myTable);
            }
            catch (Exception exc)
            {
                throw new Exception("Cannot Create Projection! If a Collection was empty, a temporary New Entity of that EntityType was created... Does one of that Entity's Calculated Fields reference a Field or Entity that it expects to exist, but doesn't exist?  Please check your Calculated Fields.", exc);
            }
            // We need to create ForeignKeyObjectIDs to allow filling of the dataset, so primary key can be set
            DataColumn pkcol = myTable.Columns["ObjectID"];
            myTable.PrimaryKey = new DataColumn[] { pkcol };
            CreateForeignKeyObjectIDs(myCollection, myTable);
            // Rows are cleared only after the FK ObjectID columns exist, so that the placeholder
            // entity's row still helps build the schema while the exported table ends up with no
            // data.
            if (isEmpty)
            {
                myTable.Rows.Clear();
                // Calculated fields were left out of the projection for the placeholder entity,
                // because they may read data it does not have. Here they are added back as plain
                // string columns so the schema keeps them, unless only key fields are exported.
                if (IncludeCalculatedFields && !OnlyIncludeKeyFields)
                {
                    AddCalculatedFieldsToDataTableWithNoData(myCollection, myTable);
                }
            }
            return myTable;
        }
        private void AddPropertyProjector(IEntityPropertyProjector myPropertyProjector, List<IEntityPropertyProjector> myPropertyProjectors)
        {
            if (!ContainsPropertyProjectorName(myPropertyProjectors, myPropertyProjector.ProjectedResultName))
            {
                myPropertyProjectors.Add(myPropertyProjector);
            }
        }
        private bool ContainsPropertyProjectorName(List<IEntityPropertyProjector> myPropertyProjectors, string myName)
        {
            foreach (IEntityPropertyProjector epp in myPropertyProjectors)
            {
                if (epp.ProjectedResultName == myName) return true;
            }
            return false;
        }
        private void AddCalculatedFieldsToDataTableWithNoData(IEntityCollectionCore myCollection, DataTable myDataTable)
        {
            foreach (IEntityFieldCore myField in LLBLGenCommon.GetCalculatedFields(myCollection, false))
            {
                if (!myDataTable.Columns.Contains(myField.Name))
                {
                    myDataTable.Columns.Add(myField.Name);
                }
            }
        }
        private void CreateForeignKeyObjectIDs(IEntityCollectionCore myCollection, DataTable myDataTable)
        {
            DataRow myRow;
            foreach (IEntityCore ec in myCollection)
            {
                myRow = GetDataRowForEntity(ec, myDataTable);
                // Each entity's parents are read one by one, so the column is added the first time
                // any row meets that relation. Rows seen before then, or rows whose entity lacks
                // that parent, hold DBNull in it.
                Dictionary<IEntityRelation, IEntityCore> dictionary = LLBLGenCommon.GetParentEntities(ec, true, true);
                foreach (IEntityRelation relation in dictionary.Keys)
                {
                    // Relations without a mapped field name have no column name to build, so they
                    // are skipped here, just as CreateDataRelation skips them.
                    if (relation.MappedFieldName == null) continue;
                    IEntityCore relatedEntity = dictionary[relation];
                    string relatedFieldName = relation.MappedFieldName + "ObjectID";
                    if (!myDataTable.Columns.Contains(relatedFieldName))
                    {
                        IEntityFieldCore efc = LLBLGenCommon.GetForeignKeyField(relation);
                        // The new "<MappedFieldName>ObjectID" column is moved to the ordinal of
                        // the real FK field so it sits beside it. If the FK field is not in the
                        // table (for example when it was not projected), IndexOf gives -1 and
                        // the new column stays at the end.
                        int origOrdinal = myDataTable.Columns.IndexOf(efc.Name);
                        DataColumn col = myDataTable.Columns.Add(relatedFieldName, typeof(Guid));
                        if (origOrdinal >= 0) col.SetOrdinal(origOrdinal);
                    }
                    if (relatedEntity == null)
                    {
                        myRow[relatedFieldName] = System.DBNull.Value;
                    }
                    else
                    {
                        // The child row stores the parent entity's in-memory ObjectID. With
                        // UseObjectIDsAsForeignKeys this is the column that DataRelations are
                        // built on, so the parent must also have been exported for the relation to
                        // match.
                        myRow[relatedFieldName] = relatedEntity.ObjectID;
                    }
                }
            }
        }
        private DataRow GetDataRowForEntity(IEntityCore myEntity, DataTable myDataTable)
        {
            foreach (DataRow dr in myDataTable.Rows)
            {
                // ObjectIDs are compared as strings, so a Guid-typed column and the entity's
                // ObjectID match by text. The scan is linear per entity, which makes
                // CreateForeignKeyObjectIDs quadratic in the number of rows. Returns null when no
                // row carries this entity's ObjectID.
                if (dr["ObjectID"].ToString() == myEntity.ObjectID.ToString()) return dr;
            }
            return null;
        }
    }
}
