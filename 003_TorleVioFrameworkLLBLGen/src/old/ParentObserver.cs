/*
 * Watches one root entity's link to its parent through a foreign-key relation and reports changes
 * as events. The constructors take the relation directly or resolve it from a foreign-key field.
 * They then record the current parent and key values as a baseline and subscribe to the root's
 * PropertyChanged. A change to the mapped parent property or the key field is compared against the
 * baseline, raises the matching events, and then moves the baseline forward.
 * EntityPropertyChangedEventArgs carries an entity with a property's new and previous values.
 */
using System;
using System.Collections.Generic;
using SD.LLBLGen.Pro.ORMSupportClasses;
using TorleVio.Framework.LLBLGen.Graph;

namespace TorleVio.Framework.LLBLGen.old
{
    //Responsible for Observing the Foreign Key to a Parent Object. Also, responsible for aiding in the loading of parent objects upon demand.
    public class ParentObserver : IDisposable
    {
        private IEntityRelation myForeignKeyToParentRelation;
        private IEntityCore myRootEntity;
        private IEntityFieldCore myForeignKey;
        /// <summary>
        /// Baseline parent and key values, compared on the next change and replaced after each one.
        /// </summary>
        private IEntityCore myCurrentParent = null;
        private IList<IEntityFieldCore> myCurrentForeignKeys;
        public event Delegates.ParentEntityLoadedMethod ParentLoaded;
        public event Delegates.ParentChangedDelegate ParentChanged;
        public event Delegates.ParentChangedDelegate ParentChangedOrLoaded;
        /// <summary>
        /// When true, no events are raised but the baseline still advances, so a change made
        /// meanwhile is never reported.
        /// </summary>
        public bool ignoreEvents = false;
        public ParentObserver(IEntityCore argRootEntity, IEntityFieldCore ForeignKey)
        {
            IEntityRelation tempRelation = LLBLGenCommon.GetRelationForForeignKey(argRootEntity, ForeignKey);
            NewCommon(argRootEntity, tempRelation);
        }
        public ParentObserver(IEntityCore argRootEntity, IEntityRelation ForeignKeyToParentRelation)
        {
            NewCommon(argRootEntity, ForeignKeyToParentRelation);
        }
        private void NewCommon(IEntityCore argRootEntity, IEntityRelation ForeignKeyToParentRelation)
        {
            if (argRootEntity == null) throw new ArgumentNullException("RootEntity");
            myForeignKeyToParentRelation = ForeignKeyToParentRelation;
            myRootEntity = argRootEntity;
            myForeignKey = LLBLGenCommon.GetForeignKeyField(ForeignKeyToParentRelation);

            // The baseline is set before subscribing, so the first change already has values to
            // compare with.
            GetCurrentRelatedEntity(null);

            // Removing an equal handler first leaves at most one subscription from this observer
            // on the root.
            myRootEntity.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(EntityPropertyChanged);
            myRootEntity.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(EntityPropertyChanged);
        }

        public void Dispose()
        {
            // Without this, the root would keep referencing this observer and calling back into
            // it.
            myRootEntity.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(EntityPropertyChanged);
            myCurrentParent = null;
            myCurrentForeignKeys = null;            
            myForeignKeyToParentRelation = null;
            myRootEntity = null;            
        }
        private void EntityPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            bool relatedFieldChanged = false;
            LLBLGenCommon.EntityDataSourceSpecification myRelationChangeMethod = 0;
            // The mapped parent property is checked before the key field. A match there marks the
            // change ByEntity, a match on the key field marks it ByID, and other properties are
            // ignored.
            if (e.PropertyName == myForeignKeyToParentRelation.MappedFieldName)
            {
                myRelationChangeMethod = LLBLGenCommon.EntityDataSourceSpecification.ByEntity;
                relatedFieldChanged = true;
            }
            else if (e.PropertyName == myForeignKey.Name)
            {
                myRelationChangeMethod = LLBLGenCommon.EntityDataSourceSpecification.ByID;
                relatedFieldChanged = true;
            }
            if (relatedFieldChanged) RelationChangedAction(myRelationChangeMethod);
        }
        private void RelationChangedAction(LLBLGenCommon.EntityDataSourceSpecification myChangeMethod)
        {
            EntityState rootState = LLBLGenCommon.GetEntityState(myRootEntity);
            IEntityCore newParent = LLBLGenCommon.GetRelatedEntity(myRootEntity, myForeignKeyToParentRelation, true);

            if (!ignoreEvents)
            {
                IList<IEntityFieldCore> newForeignKeys = LLBLGenCommon.GetEntityFields(myRootEntity, myForeignKeyToParentRelation.GetAllFKEntityFieldCoreObjects());
                // The parent counts as different only when current key values differ from the
                // baseline. For example, assigning a parent entity with the same key leaves the
                // keys equal.
                bool parentIsDifferent = !LLBLGenCommon.FieldsMatch(myCurrentForeignKeys, newForeignKeys, LLBLGenCommon.EntityFieldMatchLevel.CurrentValuesOnly);
                ParentChangedEventArgs changedEventArgs = new ParentChangedEventArgs(myRootEntity, myForeignKeyToParentRelation, myCurrentForeignKeys, myCurrentParent, newForeignKeys, newParent, myChangeMethod);
                ParentEntityLoadedEventArgs loadedEventArgs = new ParentEntityLoadedEventArgs(myRootEntity, myForeignKeyToParentRelation, myCurrentForeignKeys, myCurrentParent, newForeignKeys, newParent);
                // Differing keys raise ParentChangedOrLoaded, then ParentChanged, both with the
                // changed arguments.
                if (parentIsDifferent)
                {
                    if (ParentChangedOrLoaded != null)
                    {
                        ParentChangedOrLoaded(changedEventArgs);
                    }
                    if (ParentChanged != null)
                    {
                        ParentChanged(changedEventArgs);
                    }
                }
                else
                {
                    // Equal keys after a key-field change raise nothing. Equal keys after a
                    // parent-reference change raise ParentLoaded, then ParentChangedOrLoaded.
                    switch (myChangeMethod)
                    {
                        case LLBLGenCommon.EntityDataSourceSpecification.ByID:
                            break;
                        case LLBLGenCommon.EntityDataSourceSpecification.ByEntity:
                            if (ParentLoaded != null)
                            {
                                ParentLoaded(loadedEventArgs);
                            }
                            if (ParentChangedOrLoaded != null)
                            {
                                ParentChangedOrLoaded(changedEventArgs);
                            }
                            break;
                    }
                }
            }
            // Runs whether or not events fired; passing newParent avoids a second lookup unless it
            // is null.
            GetCurrentRelatedEntity(newParent);
        }
        private void GetCurrentRelatedEntity(IEntityCore myNewParent)
        {
            if (myNewParent == null)
            {
                myNewParent = LLBLGenCommon.GetRelatedEntity(myRootEntity, myForeignKeyToParentRelation, true);
            }
            IList<IEntityFieldCore> newForeignKeys = LLBLGenCommon.GetEntityFields(myRootEntity, myForeignKeyToParentRelation.GetAllFKEntityFieldCoreObjects());
            // Keys and parent are stored together, so the next comparison and the event arguments
            // refer to the same moment.
            myCurrentForeignKeys = LLBLGenCommon.CreateEntityFieldClones(myRootEntity, newForeignKeys);
            myCurrentParent = myNewParent;
        }
        public IEntityCore GetCurrentParent
        {
            get { return myCurrentParent; }
        }
        public IEntityFieldCore GetForeignKey
        {
            get { return myForeignKey; }
        }
        public IEntityRelation GetRelation
        {
            get { return myForeignKeyToParentRelation; }
        }
        public IEntityCore GetRootEntity
        {
            get { return myRootEntity; }
        }
        
    }
    public class EntityPropertyChangedEventArgs : System.ComponentModel.PropertyChangedEventArgs
    {
        public IEntityCore Entity;
        public object LastValue;
        public object NewValue;
        /// <summary>
        /// Takes the new value before the last value, the opposite of the field declarations.
        /// </summary>
        public EntityPropertyChangedEventArgs(IEntityCore argEntity, string argPropertyName, object argNewValue, object argLastValue)
            : base(argPropertyName)
        {
            Entity = argEntity;
            NewValue = argNewValue;
            LastValue = argLastValue;
        }
    }
}
