using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TorleVio.Framework.Support.Collections;
using TorleVio.Framework.LLBLGen.Graph;
using SD.LLBLGen.Pro.ORMSupportClasses;
using TorleVio.Framework.Support.Refection;
using System.ComponentModel;
using TorleVio.Framework.LLBLGen.Helpers;
using TorleVio.Framework.Support;

namespace TorleVio.Framework.LLBLGen.Graphs
{
    /// <summary>
    /// 
    /// The GraphMerger takes a Graph, a GrahDiff, and then builds a new graph that is a merge of the two, applying the difference.
    /// 
    /// Note this doesn't actually save anything.
    /// 
    /// </summary>
    public class GraphMerger
    {

        #region Class Member Declarations
        /// <summary>
        /// These are overwritten at the start of every Merge call, so an instance must run one
        /// merge at a time.
        /// </summary>
        private ISilentEntityGraph myOriginalGraph;
        private ISilentEntityGraph myRevisedGraph;

        /// <summary>
        /// This is the migration of the Revised, but merged with the Original.  Note we use the Revised's Lookup Cache/Object IDs AT FIRST, then we change it to
        /// the Original's IDs when Original is the one we merged into.... Note, we don't have two IEntityGraph instances, one for OriginalGraph, and one for MigratedGraph,
        /// we only use one for all of this.
        /// </summary>
        private ISilentEntityGraph myMigrationGraph;
        #endregion

        public GraphMerger()
        { }

        #region Events

        /// <summary>
        /// Each per-change event may set Cancel to skip just that change. The rest of the merge
        /// still runs.
        /// </summary>
        public event MergingDeleteEventHandler MergingDelete;
        public event MergingFieldEventHandler MergingField;
        public event MergingParentEventHandler MergingParent;
        public event MergingChildAddedEventHandler MergingChildAdded;
        public event MergingChildRemovedEventHandler MergingChildRemoved;

        /// <summary>
        /// These are raised only by the merge that takes a GraphDiffAnalyzer, never by the
        /// action-list Merge. Setting Cancel on Merging stops the merge before any entity changes,
        /// and MergeComplete is then not raised.
        /// </summary>
        public event EventHandler Merging;
        public event EventHandler MergeComplete;

        public delegate void MergingDeleteEventHandler(IGraphManagedEntity myOriginalEntity, GraphActionDeleteChangeArgs myRevisedDeleteAction, CancelEventArgs e);
        public delegate void MergingFieldEventHandler(IGraphManagedEntity myOriginalEntity, IGraphManagedEntity myRevisedEntity, IEntityFieldCore myOriginalField, IEntityFieldCore myRevisedField, CancelEventArgs e);

        /// <summary>
        /// New Parent being passed in is Revised... you get the one from the dirty Original.
        /// </summary>
        /// <param name="myOriginalEntity"></param>
        /// <param name="myRevisedEnitty"></param>
        /// <param name="myRelationToParent"></param>
        /// <param name="myNewParent"></param>
        /// <param name="myOldParent"></param>
        /// <param name="e"></param>
        public delegate void MergingParentEventHandler(IGraphManagedEntity myOriginalEntity, IGraphManagedEntity myRevisedEnitty, IEntityRelation myRelationToParent, IGraphManagedEntity myNewParent, IGraphManagedEntity myOldParent, CancelEventArgs e);
        public delegate void MergingChildAddedEventHandler(IGraphManagedEntity myOriginalEntity, IGraphManagedEntity myRevisedEntity, IEntityCollectionCore myOriginalCollection, IEntityCollectionCore myRevisedCollection, IEntityRelation myRelationToChild, IGraphManagedEntity myChild, CancelEventArgs e);
        public delegate void MergingChildRemovedEventHandler(IGraphManagedEntity myOriginalEntity, IGraphManagedEntity myRevisedEntity, IEntityCollectionCore myOriginalCollection, IEntityCollectionCore myRevisedCollection, IEntityRelation myRelationToChild, IGraphManagedEntity myChild, CancelEventArgs e);

        protected virtual void OnMerging(CancelEventArgs e)
        {
            if (Merging != null)Merging(this, e);
        }

        protected virtual void OnMergeComplete(EventArgs e)
        {
            if (MergeComplete != null) MergeComplete(this, e);
        }

        /// <summary>
        /// If true any events will be fired, but changes will not be committed.  Use this in merge mode to play 
        /// things out for the user but not commit the data.
        /// </summary>
        public bool FireEventsOnly = false;

        #endregion

        #region Merge Methods

        /// <summary>
        /// Checks equality after merging, so any cancelled change makes this throw.
        /// </summary>
        public void Merge(GraphDiffAnalyzer myDiff)
        {
            Merge(myDiff, true);
        }

        /// <summary>
        /// Merges the GraphDiffAnalyzer.RevisedGraph into the GraphDiffAnalyzer.OriginalGraph
        /// </summary>
        /// <param name="myDiff"></param>
        public void Merge(GraphDiffAnalyzer myDiff, bool PerformIdenticalCheckAfterMerge)
        {
            Merge(myDiff.OriginalGraph, myDiff, PerformIdenticalCheckAfterMerge);
        }

        public void Merge(ISilentEntityGraph argOriginalGraph, GraphDiffAnalyzer myDiff)
        {
            Merge(argOriginalGraph, myDiff, true);
        }

        public void Merge(ISilentEntityGraph argOriginalGraph, GraphDiffAnalyzer myDiffAnalyzer, bool PerformIdenticalCheckAfterMerge)
        {
            myOriginalGraph = argOriginalGraph;
            myRevisedGraph = myDiffAnalyzer.RevisedGraph;

            //Build the Caches
            ((ISilentEntityGraphInternal)myOriginalGraph).BuildLookupCache();
            ((ISilentEntityGraphInternal)myRevisedGraph).BuildLookupCache();

            //set the migration graph
            myMigrationGraph = myRevisedGraph.Clone();

            // This reads both lookup caches, so it must follow the two BuildLookupCache calls.
            BuildMigrationLookupCache();


            //now, while enumerating each original graph enitity, find its revised partner by using the cache
            CancelEventArgs ce = new CancelEventArgs();
            OnMerging(ce);

            // The caches and the cloned migration graph are already built here, but the original
            // graph is still unchanged.
            if (ce.Cancel) return;

            // Differences are looked up by each original entity's ObjectID. A difference keyed by
            // an ID that no original entity has is not applied in this loop.
            IList<IGraphManagedEntity> AllEntities = ListAdapter<IGraphManagedEntity>.Convert((System.Collections.IList)myOriginalGraph.GetAllEntitiesInGraph());

            foreach (IGraphManagedEntity myEntity in AllEntities)
            {
                // For each entity the order is fields, parent, added children, then removed
                // children. Deletes run only once every entity is done.
                MergeField(myEntity, myDiffAnalyzer);
                MergeParent(myEntity, myDiffAnalyzer);
                MergeChildAdded(myEntity, myDiffAnalyzer);
                MergeChildRemoved(myEntity, myDiffAnalyzer);
            }

            MergeDeletes(myDiffAnalyzer);

            if (PerformIdenticalCheckAfterMerge)
            {
                // Compares against the analyzer's revised graph. Any cancelled change leaves the
                // graphs unequal and makes this throw. So does FireEventsOnly when there is at
                // least one difference.
                if (!GraphsEqual(myOriginalGraph, myDiffAnalyzer.RevisedGraph))
                {
                    throw new Exception("Merging Failed - Graphs are not Equal!  Did you cancel some Differences from Merging?");
                }
            }

            OnMergeComplete(new EventArgs());
        }

        /// <summary>
        /// For every ObjectID found in both graphs, the migration cache points at the original's
        /// entity. Parents and children set during the merge are therefore the original's
        /// instances, not copies from the revised graph. IDs that only the revised graph has keep
        /// the clone's own entry.
        /// </summary>
        private void BuildMigrationLookupCache()
        {
            //Original and Revised will have the same keys.
            //In other words, they will have the same graph with possibly different values.

            foreach (Guid g in ((ISilentEntityGraphInternal)myRevisedGraph).LookupCache.Keys)
            {
                if (((ISilentEntityGraphInternal)myOriginalGraph).LookupCache.ContainsKey(g))
                ((ISilentEntityGraphInternal)myMigrationGraph).LookupCache[g] = ((ISilentEntityGraphInternal)myOriginalGraph).LookupCache[g];
            }
        }

        /// <summary>
        /// Changes the graph based on the differences in the Actions list.  
        /// 
        /// Note when an action contains an IEntityGraph instance, that IEntityGraph must be the root of the graph you pass in.
        /// Otherwise, it won't work. ATm it is being used just for the root graph -
        /// 
        /// </summary>
        /// <param name="myGraphToApplyTo"></param>
        /// <param name="myActions"></param>
        public void Merge(IEntityGraph myGraphToApplyTo, IList<IEntityGraphAction> myActions)
        {
            // The actions hold this graph's own entities: it is both original and migration graph, and entities now out of it (a removed child) are taken from the actions.
            myOriginalGraph = myMigrationGraph = myGraphToApplyTo;
            ((ISilentEntityGraphInternal)myGraphToApplyTo).BuildLookupCache();
            // End entities of relation actions go into the cache, so a parent or child that is
            // not, or is no longer, in the graph can still be looked up. An entry already present
            // for the same ObjectID is kept.
            foreach (GraphActionRelationChangedArgsBase myRelationAction in myActions.OfType<GraphActionRelationChangedArgsBase>().Where(a => a.EndEntity != null))
                ((ISilentEntityGraphInternal)myGraphToApplyTo).LookupCache.TryAdd(myRelationAction.EndEntity.ObjectID, myRelationAction.EndEntity);
            IGraphManagedEntity MatchedEntity;
            foreach (IEntityGraphAction myAction in myActions)
            {
                // Actions run in list order. An action whose entity is not found from the root is
                // skipped without notice.
                MatchedEntity = (IGraphManagedEntity)LLBLGenCommon.GetEntityInGraph(myAction.AppliesToEntity, myGraphToApplyTo.RootEntity, LLBLGenCommon.CloneMatchLevel.AnyMatch);

                if (MatchedEntity != null)
                {
                    if (myAction is GraphActionFieldChangedArgs)
                    {
                        MergeField(MatchedEntity, (GraphActionFieldChangedArgs)myAction);
                    }

                    if (myAction is GraphActionParentChangedArgs)
                    {
                        MergeParent(MatchedEntity, (GraphActionParentChangedArgs)myAction);
                    }

                    if (myAction is GraphActionCollectionChangedArgs)
                    {
                        MergeChild(MatchedEntity, (GraphActionCollectionChangedArgs)myAction);
                    }

                    if (myAction is GraphActionDeleteChangeArgs)
                        MergeDelete((GraphActionDeleteChangeArgs)myAction);
                }
            }
        }

        /// <summary>
        /// Changes the entity based on the difference.  Used by Merge.
        /// </summary>
        /// <param name="myEntity"></param>
        /// <param name="myDifference"></param>
        private void MergeField(IGraphManagedEntity myEntity, GraphActionFieldChangedArgs myDifference)
        {
            // An in-memory property has no field (index -1): the events get null fields and the property is set by name.
            IEntityFieldCore OldField = myDifference.IsDatabaseField ? LLBLGenCommon.GetEntityField(myEntity, myDifference.FieldIndex) : null;
            IEntityFieldCore NewField = myDifference.IsDatabaseField ? LLBLGenCommon.GetEntityField(myDifference.Entity, myDifference.FieldIndex) : null;

            //check events

            CancelEventArgs ce = new CancelEventArgs(false);
            if (MergingField != null)
            {
                MergingField(myEntity, myDifference.Entity, OldField, NewField, ce);
            }
            // The event is raised even for a read-only field, which is then left unchanged.
            // In-memory properties (no field) are always written unless cancelled.
            if (!ce.Cancel && !FireEventsOnly && (OldField == null || !OldField.IsReadOnly))
            {
                ReflectionHelper.SetPropertyValue(myEntity, myDifference.FieldName, myDifference.NewValue);
            }
        }
        private void MergeParent(IGraphManagedEntity myEntity, GraphActionParentChangedArgs myDifference)
        {
            //this is a simple one-level difference that just applies, and not a full graph match, because we don't bother walking the structure
            //note this will (potentially) cause exceptions with FK violations if the item is deleted.... 

            IGraphManagedEntity OldParent = (IGraphManagedEntity)LLBLGenCommon.GetRelatedEntity(myEntity, myDifference.RelationToEndEntity, true);
            CancelEventArgs ce = new CancelEventArgs(false);
            if (MergingParent != null)
            {
                // OldParent comes from the original entity, while the handler gets the revised
                // start entity and the revised new parent.
                MergingParent(myEntity, myDifference.StartEntity, myDifference.RelationToEndEntity, myDifference.EndEntity, OldParent, ce);
            }

            if (!ce.Cancel && !FireEventsOnly)
            {
                IGraphManagedEntity SetAsParent = null;

                // The indexer throws if the new parent's ObjectID is not in the migration cache.
                // With no EndEntity, SetAsParent stays null.
                if (myDifference.EndEntity != null)
                    SetAsParent = ((ISilentEntityGraphInternal)myMigrationGraph).LookupCache[myDifference.EndEntity.ObjectID];

                // A change made through the foreign key carries no parent entity: its key values are set.
                if (myDifference.ChangeMethod == LLBLGenCommon.EntityDataSourceSpecification.ByID)
                    foreach (IEntityFieldCore myForeignKey in myDifference.ForeignKeys)
                        ReflectionHelper.SetPropertyValue(myEntity, myForeignKey.Name, myForeignKey.CurrentValue);
                else
                    LLBLGenCommon.SetRelatedEntity(myEntity, SetAsParent, myDifference.RelationToEndEntity);
            }
        }
        private void MergeChildAdded(IGraphManagedEntity myEntity, GraphActionCollectionChangedArgs myDifference)
        {
            IEntityCollectionCore OldCollection = LLBLGenCommon.GetRelatedEntityCollection(myEntity, myDifference.RelationToEndEntity, true);

           
            CancelEventArgs ce = new CancelEventArgs(false);
            if (MergingChildAdded != null)
            {
                MergingChildAdded(myEntity, myDifference.StartEntity, OldCollection, myDifference.Collection, myDifference.RelationToEndEntity, myDifference.EndEntity, ce);
            }

            if (!ce.Cancel && !FireEventsOnly)
            {
                //if it exists in the dirty we'll get the dirty version, but if we are adding a brand new one we have to go get it
                IGraphManagedEntity Target = ((ISilentEntityGraphInternal)myMigrationGraph).LookupCache[myDifference.EndEntity.ObjectID];
                // Target comes from the migration cache. For an existing entity that is the
                // original's instance, so it is moved rather than copied; a new entity uses the
                // cache's own entry. A missing ObjectID throws.
                CollectionHelper.Add(OldCollection, Target);
            }
        }
        private void MergeChildRemoved(IGraphManagedEntity myEntity, GraphActionCollectionChangedArgs myDifference)
        {
            IEntityCollectionCore OldCollection = LLBLGenCommon.GetRelatedEntityCollection(myEntity, myDifference.RelationToEndEntity, true);
            IEntityCollectionCore RevisedCollection = myDifference.Collection;

            // The child is taken from the original cache because it must be the instance held in
            // OldCollection. The lookup comes before the event, so a missing ObjectID throws even
            // if a handler would cancel.
            IGraphManagedEntity ChildToRemove = ((ISilentEntityGraphInternal)myOriginalGraph).LookupCache[myDifference.EndEntity.ObjectID];

            
            CancelEventArgs ce = new CancelEventArgs(false);
            if (MergingChildRemoved != null)
            {
                MergingChildRemoved(myEntity, myDifference.StartEntity, OldCollection, RevisedCollection, myDifference.RelationToEndEntity, ChildToRemove, ce);
            }

            if (!ce.Cancel && !FireEventsOnly)
            {
                CollectionHelper.Remove(OldCollection, ChildToRemove);
            }
        }

        /// <summary>
        /// Determines the type of action, then calls the right method.
        /// </summary>
        /// <param name="myEntity"></param>
        /// <param name="myDifference"></param>
        private void MergeChild(IGraphManagedEntity myEntity, GraphActionCollectionChangedArgs myDifference)
        {
            // ActionType values other than Add and Remove do nothing.
            switch (myDifference.ActionType)
            {
                case LLBLGenCommon.SimpleAddRemoveType.Add:
                    MergeChildAdded(myEntity, myDifference);
                    break;
                case LLBLGenCommon.SimpleAddRemoveType.Remove:
                    MergeChildRemoved(myEntity, myDifference);
                    break;
            }
        }

        private void MergeDeletes(GraphDiffAnalyzer myDiff)
        {
            // Deletes and undeletes are applied in the order each entity's list holds them.
            foreach (Guid myEntityID in myDiff.DeletesChanged.Keys)
            {
                foreach (GraphActionDeleteChangeArgs myDifference in myDiff.DeletesChanged[myEntityID])
                {
                    MergeDelete(myDifference);
                }
            }
        }

        private void MergeDelete(GraphActionDeleteChangeArgs myDifference)
        {
            // The entity is matched among the original graph's entities at any match level. No
            // match means it is new, and the revised instance is used.
            IGraphManagedEntity RealEntity = (IGraphManagedEntity)LLBLGenCommon.GetEntityInCollection((System.Collections.IList)myOriginalGraph.GetAllEntitiesInGraph(), myDifference.Entity, LLBLGenCommon.CloneMatchLevel.AnyMatch);

            //If the "Real" Entity doesn't exist in the Original Graph, that means you are deleting something new, in which case you don't have to do anything but mark it for delete.
            IGraphManagedEntity Entity = RealEntity;
            if (Entity == null) Entity = myDifference.Entity;

            CancelEventArgs ce = new CancelEventArgs(false);
            if (MergingDelete != null)
            {
                MergingDelete(Entity, myDifference, ce);
            }

            // A cancelled delete or undelete leaves Deletes and the graph untouched.
            if (ce.Cancel || FireEventsOnly) return;

            switch (myDifference.ActionType)
            {
                case EntityGraphDeleteActionType.Delete:
                    // A second Delete for the same ObjectID throws, including two Deletes in one
                    // diff.
                    if (((ISilentEntityGraphInternal)myOriginalGraph).Deletes.ContainsKey(Entity.ObjectID))
                    {
                        throw new Exception("Can't Delete an Entity that is already marked for Delete!  This should never have happened. What'd you do?");
                    }

                    // An IEntityGraph records the delete through MarkForDelete. Otherwise the
                    // entry goes straight into Deletes.
                    if (myOriginalGraph is IEntityGraph)
                        ((IEntityGraph)myOriginalGraph).MarkForDelete(Entity);
                    else
                        ((ISilentEntityGraphInternal)myOriginalGraph).Deletes.Add(Entity.ObjectID, Entity);

                    //delete the item BUT ONLY in memory, not in the entity graph, as it doesn't exist in there anymore!
                    Graph.GraphHelper.DeleteEntityFromGraph(Entity);
                    break;

                case EntityGraphDeleteActionType.Undelete:
                    // Undelete only drops the Deletes entry. It does not reattach the entity to
                    // the relations the Delete branch removed it from.
                    if (!((ISilentEntityGraphInternal)myOriginalGraph).Deletes.ContainsKey(Entity.ObjectID))
                    {
                        throw new Exception("Can't Undelete an Entity that is not marked for Delete!  This should never have happened. What'd you do?");
                    }

                    ((ISilentEntityGraphInternal)myOriginalGraph).Deletes.Remove(Entity.ObjectID);
                    break;
            }
        }

        private void MergeField(IGraphManagedEntity myEntity, GraphDiffAnalyzer myDiff)
        {
            // An entity with no recorded differences is left as it is.
            if (!myDiff.FieldDifferences.ContainsKey(myEntity.ObjectID)) return;

            IList<GraphActionFieldChangedArgs> MyDifferences = myDiff.FieldDifferences[myEntity.ObjectID];
            foreach (GraphActionFieldChangedArgs myDifference in MyDifferences)
            {
                MergeField(myEntity, myDifference);
            }
        }

        private void MergeParent(IGraphManagedEntity myEntity, GraphDiffAnalyzer myDiff)
        {
            if (!myDiff.ParentEntitiesChanged.ContainsKey(myEntity.ObjectID)) return;

            IList<GraphActionParentChangedArgs> MyDifferences = myDiff.ParentEntitiesChanged[myEntity.ObjectID];
            foreach (GraphActionParentChangedArgs myDifference in MyDifferences)
            {
                MergeParent(myEntity, myDifference);
            }
        }

        private void MergeChildAdded(IGraphManagedEntity myEntity, GraphDiffAnalyzer myDiff)
        {
            if (!myDiff.ChildEntitiesAdded.ContainsKey(myEntity.ObjectID)) return;

            IList<GraphActionCollectionChangedArgs> MyDifferences = myDiff.ChildEntitiesAdded[myEntity.ObjectID];

            foreach (GraphActionCollectionChangedArgs myDifference in MyDifferences)
            {
                MergeChildAdded(myEntity, myDifference);
            }
        }
        private void MergeChildRemoved(IGraphManagedEntity myEntity, GraphDiffAnalyzer myDiff)
        {
            if (!myDiff.ChildEntitiesRemoved.ContainsKey(myEntity.ObjectID)) return;
            

            IList<GraphActionCollectionChangedArgs> MyDifferences = myDiff.ChildEntitiesRemoved[myEntity.ObjectID];

            foreach (GraphActionCollectionChangedArgs myDifference in MyDifferences)
            {
                MergeChildRemoved(myEntity, myDifference);
            }
        }
        /// <summary>
        /// Tests if two graphs are equal.
        /// </summary>
        public static bool GraphsEqual(ISilentEntityGraph argOriginalGraph, ISilentEntityGraph argRevisedGraph)
        {
            // Both graphs are exported whole from their root entities and compared as DataSets.
            // They must have an equal table count and an equal row count per table. Then every
            // column of the original's table is compared, value by value, in the row with the same
            // ObjectID.
            GraphExporter MasterExport = new GraphExporter();
            MasterExport.AddEntireGraph(argOriginalGraph.RootEntity);
            System.Data.DataSet MasterDataSet = MasterExport.ExportAsDataSet("DataSet", false);

            GraphExporter RevisedExport = new GraphExporter();
            RevisedExport.AddEntireGraph(argRevisedGraph.RootEntity);
            System.Data.DataSet RevisedDataSet = RevisedExport.ExportAsDataSet("DataSet", false);

            if (MasterDataSet.Tables.Count != RevisedDataSet.Tables.Count) return false;

            System.Data.DataTable rt;
            System.Data.DataColumn c2;
            string id;
            System.Data.DataRow r2;
            object v1, v2;

            foreach (System.Data.DataTable t in MasterDataSet.Tables)
            {
                rt = RevisedDataSet.Tables[t.TableName];
                // DataTableCollection returns null for a missing table name.
                if (rt == null || t.Rows.Count != rt.Rows.Count)
                {
                    return false;
                }

                // Only the original's columns are checked, so a column that only the revised table
                // has is not compared. Example: with 2 tables of 3 rows in each DataSet, the
                // result is true only if all 6 ObjectIDs are found in the same-named revised
                // tables and every compared value is equal.
                foreach (System.Data.DataColumn c in t.Columns)
                {
                    c2 = rt.Columns[c.ColumnName];

                    foreach (System.Data.DataRow r in t.Rows)
                    {
                        id = r["ObjectID"].ToString();

                        // Contains and Find search by primary key, so the exported table must have
                        // one. Here the row is looked up by the ObjectID text.
                        if (!rt.Rows.Contains(id))
                        { return false; }

                        r2 = rt.Rows.Find(id);

                        v1 = r[c];
                        v2 = r2[c2];

                        if (!CompareHelper.ObjectEquals(v1, v2))
                        {
                            return false;
                        }
                    }
                }

            }

            return true;

        }

        #endregion

    }
}
