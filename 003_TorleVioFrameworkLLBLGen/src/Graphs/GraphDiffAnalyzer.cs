/*
 * Compares an original entity graph with a revised one and records each difference under the
 * ObjectID of an entity. All the work runs in the constructor. It finds the revised root, builds
 * the original graph's lookup cache, walks both graphs together from their roots through
 * DiffEntity, and finally lists the revised graph's pending deletes. DiffEntity compares fields
 * first and, when recursive, then parents and then child collections. DiffCollection calls back
 * into DiffEntity for children matched on both sides. myAnalyzedRelationships is shared by every
 * step of the walk, so each relation is followed at most once per entity, which keeps cycles in
 * the graph from recursing forever.
 */
#region using statements

using System;
using System.Collections.Generic;
using TorleVio.Framework.LLBLGen.Graph;
using TorleVio.Framework.LLBLGen.Helpers;
using TorleVio.Framework.Support;
using SD.LLBLGen.Pro.ORMSupportClasses;

#endregion

namespace TorleVio.Framework.LLBLGen.Graphs
{
    public class GraphDiffAnalyzer
    {
        /// <summary>
        /// Keyed by the original entity's ObjectID, or by the cached original of a moved entity.
        /// Each arguments object holds the revised entity, the field name and index, then the
        /// revised value followed by the original value.
        /// </summary>
        public Dictionary<Guid, IList<GraphActionFieldChangedArgs>> FieldDifferences = new Dictionary<Guid, IList<GraphActionFieldChangedArgs>>();
        public Dictionary<Guid, IList<GraphActionParentChangedArgs>> ParentEntitiesChanged = new Dictionary<Guid, IList<GraphActionParentChangedArgs>>();
        /// <summary>
        /// Both child dictionaries are keyed by the original parent's ObjectID. Their arguments
        /// point at the revised parent and the revised collection.
        /// </summary>
        public Dictionary<Guid, IList<GraphActionCollectionChangedArgs>> ChildEntitiesAdded = new Dictionary<Guid, IList<GraphActionCollectionChangedArgs>>();
        public Dictionary<Guid, IList<GraphActionCollectionChangedArgs>> ChildEntitiesRemoved = new Dictionary<Guid, IList<GraphActionCollectionChangedArgs>>();
        /// <summary>
        /// Keyed by the revised entity's ObjectID, because deletes are read only from the revised
        /// graph.
        /// </summary>
        public Dictionary<Guid, IList<GraphActionDeleteChangeArgs>> DeletesChanged = new Dictionary<Guid, IList<GraphActionDeleteChangeArgs>>();
        /// <summary>
        /// Per entity ObjectID, the relations already handled by either the parent pass or the
        /// child pass; it persists for the analyzer's lifetime, so reaching an entity again skips
        /// relations already walked.
        /// </summary>
        private Dictionary<Guid, IList<IEntityRelation>> myAnalyzedRelationships = new Dictionary<Guid, IList<IEntityRelation>>();
        private ISilentEntityGraph myOriginalGraph;
        private ISilentEntityGraph myRevisedGraph;
        private IGraphManagedEntity myOriginalRootEntity;
        private IGraphManagedEntity myRevisedRootEntity;

        public GraphDiffAnalyzer(ISilentEntityGraph argOriginalGraph, ISilentEntityGraph argRevisedGraph)
        {

            myOriginalGraph = argOriginalGraph;
            myRevisedGraph = argRevisedGraph;
            myOriginalRootEntity = myOriginalGraph.RootEntity;
            // The revised root is looked up by matching ObjectID against the original root, so the
            // revised graph's own RootEntity reference is not used directly. The original root itself
            // counts as well, for a revised graph that shares it (a merge point after its first Apply).
            myRevisedRootEntity = (IGraphManagedEntity) LLBLGenCommon.GetEntityInGraph(myOriginalRootEntity, myRevisedGraph.RootEntity, LLBLGenCommon.CloneMatchLevel.ClonedObjectID | LLBLGenCommon.CloneMatchLevel.SameInstanceOnly);
            // The original graph's lookup cache, built once here, finds an entity that moved
            // within the graph by its ObjectID (see DiffCollection).
            ((ISilentEntityGraphInternal)myOriginalGraph).BuildLookupCache();
            // The root has no parent, hence the nulls; once the constructor returns, every public
            // dictionary is complete.
            DiffEntity(myOriginalRootEntity, myRevisedRootEntity, null, null);
            DiffDeletes();

        }

        public IGraphManagedEntity OriginalRootEntity
        {
            get { return myOriginalRootEntity; }
        }

        public IGraphManagedEntity RevisedRootEntity
        {
            get { return myRevisedRootEntity; }
        }

        public ISilentEntityGraph OriginalGraph
        {
            get { return myOriginalGraph; }
        }

        public ISilentEntityGraph RevisedGraph
        {
            get { return myRevisedGraph; }
        }

        private void AddDifferenceField(IGraphManagedEntity myOriginalEntity, GraphActionFieldChangedArgs myDifference)
        {

            // Get-or-create the list for this entity, then append; the AddDifference helpers never
            // check for duplicate entries.
            Guid myID = myOriginalEntity.ObjectID;
            if (!FieldDifferences.ContainsKey(myID)) {
                FieldDifferences.Add(myID, new List<GraphActionFieldChangedArgs>());
            }
            FieldDifferences[myID].Add(myDifference);

        }

        private void AddDifferenceChildAdded(IGraphManagedEntity myOriginalEntity, GraphActionCollectionChangedArgs myDifference)
        {

            Guid myID = myOriginalEntity.ObjectID;
            if (!ChildEntitiesAdded.ContainsKey(myID)) {
                ChildEntitiesAdded.Add(myID, new List<GraphActionCollectionChangedArgs>());
            }
            ChildEntitiesAdded[myID].Add(myDifference);

        }

        private void AddDifferenceChildRemoved(IGraphManagedEntity myOriginalEntity, GraphActionCollectionChangedArgs myDifference)
        {

            Guid myID = myOriginalEntity.ObjectID;
            if (!ChildEntitiesRemoved.ContainsKey(myID)) {
                ChildEntitiesRemoved.Add(myID, new List<GraphActionCollectionChangedArgs>());
            }
            ChildEntitiesRemoved[myID].Add(myDifference);

        }

        private void AddDifferenceParentChanged(IGraphManagedEntity myOriginalEntity, GraphActionParentChangedArgs myDifference)
        {

            Guid myID = myOriginalEntity.ObjectID;
            if (!ParentEntitiesChanged.ContainsKey(myID)) {
                ParentEntitiesChanged.Add(myID, new List<GraphActionParentChangedArgs>());
            }
            ParentEntitiesChanged[myID].Add(myDifference);

        }

        private void AddDifferenceDeleteChanged(IGraphManagedEntity myOriginalEntity, GraphActionDeleteChangeArgs myDifference)
        {

            Guid myID = myOriginalEntity.ObjectID;
            if (!DeletesChanged.ContainsKey(myID)) {
                DeletesChanged.Add(myID, new List<GraphActionDeleteChangeArgs>());
            }
            DeletesChanged[myID].Add(myDifference);

        }

        /// <summary>
        /// Convenience overload that always recurses.
        /// </summary>
        internal void DiffEntity(IGraphManagedEntity myOriginalEntity, IGraphManagedEntity myRevisedEntity, IGraphManagedEntity myParentEntity, IEntityRelation myParentToMyselfRelation)
        {

            DiffEntity(myOriginalEntity, myRevisedEntity, myParentEntity, myParentToMyselfRelation, true);

        } 

        /// <summary>
        /// The runtime types must match exactly, so a subclass compared with its base class throws.
        /// With Recursive false only the fields are compared. Parents are handled before children,
        /// and both passes record relations in myAnalyzedRelationships.
        /// </summary>
        internal void DiffEntity(IGraphManagedEntity myOriginalEntity, IGraphManagedEntity myRevisedEntity, IGraphManagedEntity myParentEntity, IEntityRelation myParentToMyselfRelation, bool Recursive)
        {

            if (!ReferenceEquals(myOriginalEntity.GetType(), myRevisedEntity.GetType()))
                throw new ArgumentException("Can't Diff Entities - they are of Different Types!");

            DiffEntityFields(myOriginalEntity, myRevisedEntity, myParentEntity, myParentToMyselfRelation, Recursive);

            if (Recursive)
            {

                DiffEntityParents(myOriginalEntity, myRevisedEntity, myParentEntity, myParentToMyselfRelation, Recursive);
                DiffEntityChildren(myOriginalEntity, myRevisedEntity, myParentEntity, myParentToMyselfRelation, Recursive);

            }

        }

        internal void DiffEntityFields(IGraphManagedEntity myOriginalEntity, IGraphManagedEntity myRevisedEntity, IGraphManagedEntity myParentEntity, IEntityRelation myParentToMyselfRelation)
        {

            DiffEntityFields(myOriginalEntity, myRevisedEntity, myParentEntity, myParentToMyselfRelation, true);

        }

        internal void DiffEntityFields(IGraphManagedEntity myOriginalEntity, IGraphManagedEntity myRevisedEntity, IGraphManagedEntity myParentEntity, IEntityRelation myParentToMyselfRelation, bool Recursive)
        {

            IEntityFieldCore myRevisedField;

            // Revised fields are looked up by the original field's FieldIndex, so only fields
            // present on the original entity are compared.
            foreach (IEntityFieldCore myOriginalField in myOriginalEntity.Fields)
            {

                myRevisedField = LLBLGenCommon.GetEntityField(myRevisedEntity, myOriginalField.FieldIndex);
                DiffEntityField(myOriginalEntity, myRevisedEntity, myOriginalField, myRevisedField);

            }

        }

        internal void DiffEntityField(IGraphManagedEntity myOriginalEntity, IGraphManagedEntity myRevisedEntity, IEntityFieldCore myOriginalField, IEntityFieldCore myRevisedField)
        {

            // Equal current values record nothing. For example, original 5 and revised 7 add one
            // entry under the original's ObjectID carrying 7 as the new value and 5 as the old.
            bool fieldsAreEqual = CompareHelper.ObjectEquals(myOriginalField.CurrentValue, myRevisedField.CurrentValue);
            if (fieldsAreEqual) return;

            GraphActionFieldChangedArgs myDifference = new GraphActionFieldChangedArgs(myRevisedEntity, myRevisedField.Name, myRevisedField.FieldIndex, myRevisedField.CurrentValue, myOriginalField.CurrentValue);
            AddDifferenceField(myOriginalEntity, myDifference);

        }

        internal void DiffEntityChildren(IGraphManagedEntity myOriginalEntity, IGraphManagedEntity myRevisedEntity, IGraphManagedEntity myParentEntity, IEntityRelation myParentToMyselfRelation)
        {

            DiffEntityChildren(myOriginalEntity, myRevisedEntity, myParentEntity, myParentToMyselfRelation, true);

        }

        internal void DiffEntityChildren(IGraphManagedEntity myOriginalEntity, IGraphManagedEntity myRevisedEntity, IGraphManagedEntity myParentEntity, IEntityRelation myParentToMyselfRelation, bool Recursive)
        {

            // Relations come only from the original entity, and the same relation object is then
            // used to fetch the collection on both sides.
            var myRelationships = LLBLGenCommon.GetRelationSummaries(myOriginalEntity);

            IEntityRelation myRelationSwitchPerspective;
            IList<IEntityRelation> myAnalyzedRelationshipsForThisEntity;
            IEntityCollectionCore myOriginalChildrenCollection;
            IEntityCollectionCore myRevisedChildrenCollection;

            foreach (EntityRelationSummary myRelationship in myRelationships.Values)
            {

                // Relations that point to this entity's parent are left to DiffEntityParents.
                if (myRelationship.RelationType != LLBLGenCommon.RelationDirection.MyParent)
                {
                    myRelationSwitchPerspective = myRelationship.Relation;

                    if (!myAnalyzedRelationships.ContainsKey(myOriginalEntity.ObjectID))
                    {
                        myAnalyzedRelationships.Add(myOriginalEntity.ObjectID, new List<IEntityRelation>());
                    }
                    myAnalyzedRelationshipsForThisEntity = myAnalyzedRelationships[myOriginalEntity.ObjectID];

                    if (!LLBLGenCommon.ContainsRelation(myRelationSwitchPerspective, myAnalyzedRelationshipsForThisEntity))
                    {
                        // The relation is recorded before the sibling check, so a sibling relation
                        // is marked as handled without its collection ever being compared.
                        myAnalyzedRelationshipsForThisEntity.Add(myRelationSwitchPerspective);
                        if (myRelationship.isSibling) continue;

                        myOriginalChildrenCollection = LLBLGenCommon.GetRelatedEntityCollection(myOriginalEntity, myRelationSwitchPerspective);
                        myRevisedChildrenCollection = LLBLGenCommon.GetRelatedEntityCollection(myRevisedEntity, myRelationSwitchPerspective);

                        DiffCollection(myOriginalChildrenCollection, myRevisedChildrenCollection, myOriginalEntity, myRevisedEntity, myRelationSwitchPerspective, Recursive);

                    }
                }
                    

            }

        }

        internal void DiffEntityParents(IGraphManagedEntity myOriginalEntity, IGraphManagedEntity myRevisedEntity, IGraphManagedEntity myParentEntity, IEntityRelation myParentToMyselfRelation)
        {

            DiffEntityParents(myOriginalEntity, myRevisedEntity, myParentEntity, myParentToMyselfRelation, true);

        }

        /// <summary>
        /// Parent entities are compared only by identity and are not recursed into; a changed
        /// parent is recorded, but its own fields are not diffed from here.
        /// </summary>
        internal void DiffEntityParents(IGraphManagedEntity myOriginalEntity, IGraphManagedEntity myRevisedEntity, IGraphManagedEntity myParentEntity, IEntityRelation myParentToMyselfRelation, bool Recursive)
        {

            var myOriginalParentEntities = LLBLGenCommon.GetParentEntities(myOriginalEntity, true, true);
            var myRevisedParentEntities = LLBLGenCommon.GetParentEntities(myRevisedEntity, true, true);
            
            IEntityRelation myRelationSwitchPerspective;
            IList<IEntityRelation> myAnalyzedRelationshipsForThisEntity;
            IEntityRelation myOtherEntityRelation;
            IGraphManagedEntity myOriginalParent;
            IGraphManagedEntity myRevisedParent;
            bool ParentsAreDifferent;
            GraphActionParentChangedArgs myParentChanged;

            foreach (IEntityRelation myOriginalParentEntityRelation in myOriginalParentEntities.Keys)
            {

                // The relation is recorded from this entity's perspective, so it will not be
                // walked again when this entity is reached along a different path.
                myRelationSwitchPerspective = LLBLGenCommon.GetRelationSwitchedPerspective(myOriginalParentEntityRelation, myOriginalEntity);

                if (!myAnalyzedRelationships.ContainsKey(myOriginalEntity.ObjectID))
                {
                    myAnalyzedRelationships.Add(myOriginalEntity.ObjectID, new List<IEntityRelation>());
                }
                myAnalyzedRelationshipsForThisEntity = myAnalyzedRelationships[myOriginalEntity.ObjectID];

                if (!LLBLGenCommon.ContainsRelation(myRelationSwitchPerspective, myAnalyzedRelationshipsForThisEntity))
                {
                    myAnalyzedRelationshipsForThisEntity.Add(myRelationSwitchPerspective);

                    // The original side's relation key is mapped to the equivalent key in the
                    // revised parent map before the revised parent is looked up.
                    myOtherEntityRelation = LLBLGenCommon.GetEquivalentRelation(myOriginalParentEntityRelation, myRevisedParentEntities.Keys);
                    myOriginalParent = (IGraphManagedEntity) myOriginalParentEntities[myOriginalParentEntityRelation];
                    myRevisedParent = (IGraphManagedEntity) myRevisedParentEntities[myOtherEntityRelation];

                    ParentsAreDifferent = false;

                    // Null against non-null counts as a change, and two nulls count as unchanged.
                    if ((myOriginalParent == null && myRevisedParent != null) || (myOriginalParent != null && myRevisedParent == null))
                    {
                        ParentsAreDifferent = true;
                    }

                    // Two present parents differ only when their ObjectIDs differ. For example,
                    // original parent A and revised parent B record one change carrying B as the
                    // new parent and A as the old.
                    if (myOriginalParent != null && myRevisedParent != null && myOriginalParent.ObjectID != myRevisedParent.ObjectID)
                    {
                        ParentsAreDifferent = true;
                    }

                    if (ParentsAreDifferent) {

                        myParentChanged = new GraphActionParentChangedArgs(myRevisedEntity, myOriginalParentEntityRelation, myRevisedParent, myOriginalParent);
                        AddDifferenceParentChanged(myOriginalEntity, myParentChanged);

                    }

                }

            }

        }

        internal void DiffCollection(IEntityCollectionCore myOriginalCollection, IEntityCollectionCore myRevisedCollection, IGraphManagedEntity myParentEntity, IGraphManagedEntity myRevisedParentEntity, IEntityRelation myParentRelation)
        {

            DiffCollection(myOriginalCollection, myRevisedCollection, myParentEntity, myRevisedParentEntity, myParentRelation, true);

        }

        internal void DiffCollection(IEntityCollectionCore myOriginalCollection, IEntityCollectionCore myRevisedCollection, IGraphManagedEntity myParentEntity, IGraphManagedEntity myRevisedParentEntity, IEntityRelation myParentRelation, bool Recursive)
        {

            // Both collections must be of exactly the same runtime type.
            if (!ReferenceEquals(myOriginalCollection.GetType(), myRevisedCollection.GetType()))
                throw new ArgumentException("Can't Diff EntityCollections- they are of Different Types!");

            IGraphManagedEntity myRevisedEntity;
            GraphActionCollectionChangedArgs myDifference;

            foreach (IGraphManagedEntity myOriginalEntity in myOriginalCollection)
            {

                // First pass: each original member is matched in the revised collection. A match
                // is recursed into, and a missing one is a removal.
                myRevisedEntity = (IGraphManagedEntity) LLBLGenCommon.GetEntityInCollection(myRevisedCollection, myOriginalEntity, LLBLGenCommon.CloneMatchLevel.AnyMatch);

                if (myRevisedEntity == null)
                {
                    // A removed entity has no revised counterpart, so the original entity itself
                    // is reported as the involved entity.
                    myRevisedEntity = myOriginalEntity;
            
                    myDifference = new GraphActionCollectionChangedArgs(myRevisedParentEntity, myParentRelation, myRevisedEntity, myRevisedCollection, LLBLGenCommon.SimpleAddRemoveType.Remove);
                    AddDifferenceChildRemoved(myParentEntity, myDifference);

                } else {

                    if (Recursive)
                        DiffEntity(myOriginalEntity, myRevisedEntity, myParentEntity, myParentRelation, Recursive);

                }

            }

            // Second pass: revised members with no match in the original collection are additions,
            // and nothing beneath an added entity is walked.
            foreach (Object myObject in myRevisedCollection)
            {

                myRevisedEntity = (IGraphManagedEntity) myObject;
                
                // Additions use the same AnyMatch lookup as removals, so an entity paired with an
                // original one above is not also reported as added.
                if (LLBLGenCommon.GetEntityInCollection(myOriginalCollection, myRevisedEntity, LLBLGenCommon.CloneMatchLevel.AnyMatch) == null)
                {

                    myDifference = new GraphActionCollectionChangedArgs (myRevisedParentEntity, myParentRelation, myRevisedEntity, myRevisedCollection, LLBLGenCommon.SimpleAddRemoveType.Add);
                    AddDifferenceChildAdded(myParentEntity, myDifference);

                    // An entity moved here from elsewhere in the graph keeps its own field changes;
                    // its foreign keys follow the move.
                    IGraphManagedEntity myMovedEntity;
                    // The lookup cache built in the constructor is what lets an addition be
                    // recognised as a move. Foreign keys are skipped because their change is
                    // already expressed by the move itself.
                    if (((ISilentEntityGraphInternal)myOriginalGraph).LookupCache.TryGetValue(myRevisedEntity.ObjectID, out myMovedEntity))
                        foreach (IEntityFieldCore myOriginalField in myMovedEntity.Fields)
                            if (!myOriginalField.IsForeignKey) DiffEntityField(myMovedEntity, myRevisedEntity, myOriginalField, LLBLGenCommon.GetEntityField(myRevisedEntity, myOriginalField.FieldIndex));


                }

            }

        }

        /// <summary>
        /// Compares nothing against the original graph; it only turns the revised graph's delete
        /// list into one Delete entry per entity.
        /// </summary>
        internal void DiffDeletes()
        {

            var myEntitiesToDelete = myRevisedGraph.GetEntitiesToDelete();

            GraphActionDeleteChangeArgs myDifference;

            foreach (IGraphManagedEntity myRevisedEntity in myEntitiesToDelete)
            {

                myDifference = new GraphActionDeleteChangeArgs(myRevisedEntity, EntityGraphDeleteActionType.Delete);
                AddDifferenceDeleteChanged(myRevisedEntity, myDifference);

            }

        }




    }
}
