/*
 * Records each change that an entity graph's observer reports (field, parent, child add or remove,
 * delete or undelete) in a current version. CreateRestorePoint closes that version into a history
 * list and starts an empty one. Rollback builds the inverse of each action in a version, newest
 * first, and passes that list to GraphMerger to apply to the same graph. It then raises
 * RolledBack. Events also announce each recorded action and each version switch.
 */
using System;
using System.Collections.Generic;
using LLBLOrm = SD.LLBLGen.Pro.ORMSupportClasses;
using TorleVio.Framework.LLBLGen.Graph;
using TorleVio.Framework.LLBLGen.Validators;

namespace TorleVio.Framework.LLBLGen.Graphs
{
    public class GraphHistory
    {
        /// <summary>
        /// The graph whose observer feeds this history; rollbacks are merged back into this same
        /// graph.
        /// </summary>
        IEntityGraph myGraph;

        /// <summary>
        /// Holds the actions recorded since the last restore point. CreateRestorePoint replaces
        /// this object rather than clearing it, so versions already in myHistory keep their lists.
        /// </summary>
        GraphHistoryVersion myCurrentVersion = new GraphHistoryVersion();
        /// <summary>
        /// Closed versions, oldest first; the current version is not in this list until
        /// CreateRestorePoint adds it.
        /// </summary>
        List<GraphHistoryVersion> myHistory = new List<GraphHistoryVersion>();

        public GraphHistory(IEntityGraph argEntityGraph)
        {
            myGraph = argEntityGraph;
            // All five observer events lead to AddDifference. Child added and child removed share
            // one handler because both carry a collection-change action.
            myGraph.GraphObserver.ParentChanged += new GraphObserver.ParentChangedDelegate(ParentChangedHandler);
            myGraph.GraphObserver.FieldChanged += new GraphObserver.FieldChangedDelegate(FieldChangedHandler);
            myGraph.GraphObserver.ChildAdded += new GraphObserver.CollectionChangedDelegate(ChildChangedHandler);
            myGraph.GraphObserver.ChildRemoved += new GraphObserver.CollectionChangedDelegate(ChildChangedHandler);
            myGraph.GraphObserver.EntityDeleteChanged += new GraphObserver.EntityDeleteChangedDelegate(EntityDeleteChangedHandler);
             
        }

        private void ParentChangedHandler(object sender, GraphActionParentChangedArgs myAction)
        {
            AddDifference(myAction);
        }


        private void FieldChangedHandler(object sender, GraphActionFieldChangedArgs myAction)
        {
            AddDifference(myAction);
        }

        private void ChildChangedHandler(object sender, GraphActionCollectionChangedArgs myAction)
        {
            AddDifference(myAction);
        }
        private void EntityDeleteChangedHandler(object sender, GraphActionDeleteChangeArgs myAction)
        {
            AddDifference(myAction);
        }

        /// <summary>
        /// Appends in arrival order, which is the order CreateReversedActions later walks backward.
        /// The event raised afterwards names the version that received the action.
        /// </summary>
        internal void AddDifference(IEntityGraphAction myAction)
        {
            

            myCurrentVersion.Differences.Add(myAction);

            GraphHistoryActionChangedArgs e = new GraphHistoryActionChangedArgs();
            e.Version = CurrentVersion;
            e.GraphAction = myAction;

            OnAddedDifference(e);
        }

        public event GraphHistoryActionChangedHandler AddedDifference;
        protected virtual void OnAddedDifference(GraphHistoryActionChangedArgs e)
        {
            if (AddedDifference != null)
                AddedDifference(this, e);
        }


        public event GraphHistoryVersionChangedHandler VersionChanged;
        protected virtual void OnVersionChanged(GraphHistoryVersionChangedArgs e)
        {
            if (VersionChanged != null)
                VersionChanged(this, e);
        }
  

        public event GraphHistoryRolledBackChangedHandler RolledBack;
        protected virtual void OnRolledBack(GraphHistoryRolledBackChangedArgs e)
        {
            if (RolledBack != null)
                RolledBack(this, e);
        }

        /// <summary>
        /// Moves the current version into History and starts an empty one. For example, after three
        /// field changes, History gains a version with three actions and CurrentVersion has zero,
        /// so a plain Rollback() then reverses nothing. The return value is the new, empty version,
        /// not the closed one.
        /// </summary>
        public GraphHistoryVersion CreateRestorePoint()
        {
            myHistory.Add(myCurrentVersion);
            GraphHistoryVersion previousVersion = myCurrentVersion;

            myCurrentVersion = new GraphHistoryVersion();
            
            GraphHistoryVersionChangedArgs e = new GraphHistoryVersionChangedArgs();
            e.previousVersion = previousVersion;
            e.newVersion = myCurrentVersion;
            OnVersionChanged(e);

            return myCurrentVersion;
        }

        /// <summary>
        /// Reverses only the changes made since the last restore point.
        /// </summary>
        public void Rollback()
        {
            Rollback(myCurrentVersion);
        }
        /// <summary>
        /// Any version may be passed, including one from History. Its actions stay in it and it
        /// stays in History, so rolling back the same version twice applies the inverse actions
        /// twice.
        /// </summary>
        public void Rollback(GraphHistoryVersion argVersionToUndo)
        {
            var reversedActions = CreateReversedActions(argVersionToUndo.Differences);

            

            // The merger receives the inverse actions newest first. For example, a field changed A
            // to B and then B to C is restored by undoing the second change before the first.
            GraphMerger merger = new GraphMerger();
            merger.Merge(myGraph, reversedActions);

            GraphHistoryRolledBackChangedArgs e = new GraphHistoryRolledBackChangedArgs();
            e.ReversedActions = reversedActions;
            OnRolledBack(e);
        }

        /// <summary>
        /// Walks the list from the end. For example, [add X, change Name] becomes [inverse of
        /// change Name, remove X].
        /// </summary>
        private IList<IEntityGraphAction> CreateReversedActions(IList<IEntityGraphAction> myActions)
        {
            List<IEntityGraphAction> reversedActions = new List<IEntityGraphAction>();

            for (int i = myActions.Count-1; i >= 0; i--)
            {
                var currentAction = myActions[i];
                var reversedAction = CreateReversedAction(currentAction);

                reversedActions.Add(reversedAction);
            }

            return reversedActions;
        }

        /// <summary>
        /// Each known action kind gets an inverse of the same type. The type checks are independent
        /// ifs. An action of any other type, or an ActionType that no case matches, returns null,
        /// and CreateReversedActions adds that null to its list.
        /// </summary>
        private IEntityGraphAction CreateReversedAction(IEntityGraphAction myGraphAction )
        {

            IEntityGraphAction reversedAction = null;

            if (myGraphAction is GraphActionFieldChangedArgs)
            {
                var realAction = (GraphActionFieldChangedArgs)myGraphAction;
                reversedAction = new GraphActionFieldChangedArgs(realAction.Entity, realAction.FieldName, realAction.FieldIndex, realAction.OldValue, realAction.NewValue, realAction.IsDatabaseField);
            }
            if (myGraphAction is GraphActionParentChangedArgs)
            {
                var realAction = (GraphActionParentChangedArgs)myGraphAction;
                // The old parent (or, for a change through the foreign key, the old key values) is
                // passed where the current one was, and the current one as the old one, so merging
                // restores the previous parent.
                if (realAction.ChangeMethod == LLBLGenCommon.EntityDataSourceSpecification.ByID)
                    reversedAction = new GraphActionParentChangedArgs(realAction.StartEntity, realAction.RelationToEndEntity, realAction.OldForeignKeys, realAction.ForeignKeys);
                else
                    reversedAction = new GraphActionParentChangedArgs(realAction.StartEntity, realAction.RelationToEndEntity, realAction.OldEndEntity, realAction.EndEntity);

            }
            if (myGraphAction is GraphActionCollectionChangedArgs)
            {
                var realAction = (GraphActionCollectionChangedArgs)myGraphAction;

                // An Add is undone by a Remove of the same end entity in the same collection, and
                // a Remove by an Add.
                switch (realAction.ActionType)
                {
                    case LLBLGenCommon.SimpleAddRemoveType.Add:
                        reversedAction = new GraphActionCollectionChangedArgs(realAction.StartEntity, realAction.RelationToEndEntity, realAction.EndEntity, realAction.Collection, LLBLGenCommon.SimpleAddRemoveType.Remove);
                        break;
                    case LLBLGenCommon.SimpleAddRemoveType.Remove:
                        reversedAction = new GraphActionCollectionChangedArgs(realAction.StartEntity, realAction.RelationToEndEntity, realAction.EndEntity, realAction.Collection, LLBLGenCommon.SimpleAddRemoveType.Add);
                        break;
                }
            }
            if (myGraphAction is GraphActionDeleteChangeArgs)
            {
                var realAction = (GraphActionDeleteChangeArgs)myGraphAction;
                // Delete and Undelete swap; any other ActionType leaves the result null.
                switch (realAction.ActionType)
                {
                    case EntityGraphDeleteActionType.Delete:
                        reversedAction = new GraphActionDeleteChangeArgs(realAction.Entity, EntityGraphDeleteActionType.Undelete);
                        break;
                    case EntityGraphDeleteActionType.Undelete:
                        reversedAction = new GraphActionDeleteChangeArgs(realAction.Entity, EntityGraphDeleteActionType.Delete);
                        break;
                    default:
                        break;
                }
            }
            

            return reversedAction;
        }

        /// <summary>
        /// This object is replaced at each restore point, so a reference a caller kept becomes a
        /// closed version in History.
        /// </summary>
        public GraphHistoryVersion CurrentVersion
        {
            get
            {
                return myCurrentVersion;
            }
        }

        /// <summary>
        /// Returns the live list rather than a copy; changing it changes what this history holds.
        /// </summary>
        public IList<GraphHistoryVersion> History
        {
            get { return myHistory; }
        }
    }


    /// <summary>
    /// The actions recorded for one version, in the order they occurred; Rollback reads them from
    /// the end.
    /// </summary>
    public class GraphHistoryVersion
    {
        public List<IEntityGraphAction> Differences = new List<IEntityGraphAction>();
        
    }

    public class GraphHistoryVersionChangedArgs : EventArgs
    {
        /// <summary>
        /// The version that was just appended to History.
        /// </summary>
        public GraphHistoryVersion previousVersion;
        public GraphHistoryVersion newVersion;
    }

    public class GraphHistoryActionChangedArgs : EventArgs
    {

        public GraphHistoryVersion Version;
        public IEntityGraphAction GraphAction;
    }


    public class GraphHistoryRolledBackChangedArgs : EventArgs
    {

        /// <summary>
        /// The inverse actions in the order they were passed to the merger, newest original action
        /// first.
        /// </summary>
        public IList<IEntityGraphAction> ReversedActions;
        
    }
}
