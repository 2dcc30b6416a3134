/*
 * Keeps calculated fields current across an entity tree by subscribing to a ChildrenObserver's
 * added, removed, collection-found, sibling-found and property-changed events. Each event leads to
 * an update pass whose scope depends on the mode: the changed entity's ancestors, found through
 * the observer's child-to-parent map, or every observed entity. StartListening always stops first
 * and then subscribes, StopListening unsubscribes and clears the observer, and Dispose calls
 * StopListening. OnUpdatedCalculatedFields fires after every pass, even in mode None.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using SD.LLBLGen.Pro.ORMSupportClasses;

namespace TorleVio.Framework.LLBLGen.old
{
    public class CalculatedFieldsUpdater : IDisposable
    {
        public delegate void OnUpdatedCalculatedFieldsEventHandler();

        /// <summary>
        /// Holds a value only while listening; StopListening sets it back to null.
        /// </summary>
        private ChildrenObserver myObserver;

        /// <summary>
        /// The mode can only change while not listening, so a mode other than this default needs
        /// the parameterless constructor, then the setter, then StartListening.
        /// </summary>
        private CalculatedFieldsUpdateMode myCalculatedFieldsUpdateMode = CalculatedFieldsUpdateMode.RecursiveParentsOnly;
        private bool myIsListening = false;

        public event OnUpdatedCalculatedFieldsEventHandler OnUpdatedCalculatedFields;

        public bool isListening
        {
            get { return myIsListening; }
        }

        public ChildrenObserver ChildrenObserver
        {
            get { return myObserver; }
        }

        public CalculatedFieldsUpdateMode CalculatedFieldsUpdateMode
        {
            get { return myCalculatedFieldsUpdateMode; }
            set
            {
                // The observer and entity constructors start listening at once, so their mode
                // stays RecursiveParentsOnly.
                if (isListening) { throw new Exception("Cannot change listening modes while listening!"); }
                myCalculatedFieldsUpdateMode = value;
            }
        }


        public CalculatedFieldsUpdater() { }
        /// <summary>
        /// Unlike the entity overloads, this path never calls StartObserving, so events arrive only
        /// if the supplied observer is already observing.
        /// </summary>
        public CalculatedFieldsUpdater(ChildrenObserver Observer)
        {
            StartListening(Observer);
        }
        public CalculatedFieldsUpdater(IEntityCore RootEntity)
            : this(RootEntity, LLBLGenCommon.ObserverListenLevel.ChildrenAndSiblings)
        {
        }
        public CalculatedFieldsUpdater(IEntityCore RootEntity, LLBLGenCommon.ObserverListenLevel ListenTo)
        {
            StartListening(RootEntity, ListenTo);
        }


        /// <summary>
        /// Starts listening.
        /// </summary>
        /// <param name="RootEntity">The root entity.</param>
        public void StartListening(IEntityCore RootEntity)
        {
            StartListening(RootEntity, LLBLGenCommon.ObserverListenLevel.ChildrenAndSiblings);
        }
        /// <summary>
        /// Starts listening.
        /// </summary>
        /// <param name="RootEntity">The root entity.</param>
        /// <param name="ListenTo">The listen to.</param>
        public void StartListening(IEntityCore RootEntity, LLBLGenCommon.ObserverListenLevel ListenTo)
        {
            // Detaches the handlers from any previous observer before it is replaced, so an old
            // observer cannot keep triggering updates.
            StopListening();
            myObserver = new ChildrenObserver(RootEntity, ListenTo);
            // Handlers are attached before StartObserving, so any events that call raises are
            // already handled.
            StartListeningCommon();
            myObserver.StartObserving();
        }
        public void StartListening(ChildrenObserver Observer)
        {
            StopListening();
            myObserver = Observer;
            StartListeningCommon();
        }

        private void StartListeningCommon()
        {
            // A null observer ends here with myIsListening still false, because StopListening has
            // already reset the state.
            if (myObserver == null) { throw new ArgumentException("Observer cannot be Null!"); }

            myObserver.ChildCollectionEntityAdded += new ChildrenObserver.ChildCollectionEntityAddedEventHandler(ChildCollectionEntityAddedHandler);
            myObserver.ChildCollectionEntityRemoved += new ChildrenObserver.ChildCollectionEntityRemovedEventHandler(ChildCollectionEntityRemovedHandler);
            myObserver.ChildCollectionFound += new ChildrenObserver.ChildCollectionFoundEventHandler(ChildCollectionFoundHandler);
            myObserver.SiblingFound += new ChildrenObserver.SiblingFoundEventHandler(SiblingFoundHandler);
            myObserver.ChildPropertyChanged += new ChildrenObserver.ChildPropertyChangedEventHandler(ChildPropertyChanged);


            // Set only after all five subscriptions have succeeded.
            myIsListening = true;
        }

        /// <summary>
        /// Stops listening.
        /// </summary>
        public void StopListening()
        {
            if (myObserver != null)
            {
                // A new delegate instance still removes the earlier subscription, because delegate
                // equality compares the target object and the method.
                myObserver.ChildCollectionEntityAdded -= new ChildrenObserver.ChildCollectionEntityAddedEventHandler(ChildCollectionEntityAddedHandler);
                myObserver.ChildCollectionEntityRemoved -= new ChildrenObserver.ChildCollectionEntityRemovedEventHandler(ChildCollectionEntityRemovedHandler);
                myObserver.ChildCollectionFound -= new ChildrenObserver.ChildCollectionFoundEventHandler(ChildCollectionFoundHandler);
                myObserver.SiblingFound -= new ChildrenObserver.SiblingFoundEventHandler(SiblingFoundHandler);
                myObserver.ChildPropertyChanged -= new ChildrenObserver.ChildPropertyChangedEventHandler(ChildPropertyChanged);
            }
            // Reset even when no observer was set, so repeated calls just leave both fields
            // cleared.
            myObserver = null;
            myIsListening = false;
        }
        #region Event Handler Delegate Functions
        private void ChildPropertyChanged
        (IEntityCore argEntity, PropertyChangedEventArgs e, IEntityCore argParent)
        {
            // A change to one of the entity's own calculated fields returns early, so recomputed
            // values do not start another pass. For example, with a calculated field "Total", a
            // change to "Total" returns while a change to "Quantity" goes on. Entities without
            // ICalculatedFields always go on.
            if (argEntity is ICalculatedFields)
            {
                IList<EntityProperty> CalculatedFields = ((ICalculatedFields)argEntity).GetCalculatedFieldsContainer().CalculatedFields;
                // A null list throws with the entity's type name rather than failing later in the
                // loop.
                if (CalculatedFields == null)
                {
                    throw new Exception("ICalculatedFields.CalculatedFields list is nothing for EntityType: " + argEntity.GetType().Name);
                }

                for (int i = 0; i < CalculatedFields.Count; i++)
                {
                    IEntityFieldCore myField = CalculatedFields[i];
                    if (myField.Name == e.PropertyName) { return; }
                }
            }
            // In RecursiveParentsOnly mode this entity itself is not recomputed, only its
            // ancestors.
            UpdateCalculatedFields(argEntity);
        }

        private void ChildCollectionEntityAddedHandler
        (IEntityCore argEntity, IEntityCore argChild, IEntityCore argParent)
        {
            // The child and parent arguments are ignored; only the reporting entity drives the
            // update.
            UpdateCalculatedFields(argEntity);
        }
        private void ChildCollectionEntityRemovedHandler
        (IEntityCore argEntity, IEntityCore argChild, IEntityCore argParent)
        {
            UpdateCalculatedFields(argEntity);
        }
        private void ChildCollectionFoundHandler
        (IEntityCore argEntity, IEntityCollectionCore argCollection, IEntityCore argParent)
        {
            UpdateCalculatedFields(argEntity);
        }
        private void SiblingFoundHandler
        (IEntityCore argEntity, IEntityCore argSibling, IEntityCore argParent)
        {
            UpdateCalculatedFields(argEntity);
        }
        #endregion
        #region Update Calculated Fields

        private void UpdateCalculatedFields(IEntityCore myEntity)
        {
            // Mode None does no update but still falls through to raise OnUpdatedCalculatedFields.
            switch (this.CalculatedFieldsUpdateMode)
            {
                case CalculatedFieldsUpdateMode.RecursiveParentsOnly:

                    NotifyRecursiveParents(myEntity);
                    break;

                case CalculatedFieldsUpdateMode.AllEntitiesBeingObserved:

                    UpdateAllCalculatedFields();
                    break;

                case CalculatedFieldsUpdateMode.None:
                    break;
            }

            if (OnUpdatedCalculatedFields != null)
            {
                OnUpdatedCalculatedFields();
            }
        }

        /// <summary>
        /// Public, so callers can force a full pass, but it throws unless a listener is active.
        /// </summary>
        public void UpdateAllCalculatedFields()
        {
            if (!isListening) { throw new Exception("Cannot Update Calculated Fields - Observer is Null!"); }

            List<IEntityCore> entities = new List<IEntityCore>();

            // We should save the currently observed entities to a temp list and update them - to avoid a dreaded "InvalidOperationEx" Collection modified while enumerating error
            entities.AddRange(myObserver.GetObservedEntities());

            foreach (IEntityCore myEntity in entities)
            {
                UpdateEntity(myEntity);
            }

        }
        /// <summary>
        /// Recursively goes up to all of the Parent objects and notifies them.
        /// </summary>
        /// <param name="myEntity">My entity.</param>
        private void NotifyRecursiveParents(IEntityCore myEntity)
        {
            // Recursion stops at a null entity, an entity missing from the map, or a null parent.
            // With Grandchild→Child→Root, a change on Grandchild updates Child and then Root, then
            // stops when Root has no mapped parent.
            if (myEntity == null) { return; }

            // Checking ContainsKey first avoids a KeyNotFoundException for root or unmapped
            // entities.
            if (myObserver.ChildParentDictionary.ContainsKey(myEntity))
            {
                IEntityCore mom = myObserver.ChildParentDictionary[myEntity];
                if (mom != null)
                {
                    UpdateEntity(mom);
                    NotifyRecursiveParents(mom);
                }
            }
        }

        /// <summary>
        /// Entities that do not implement IUpdateCalculatedFields are skipped without error.
        /// </summary>
        private void UpdateEntity(IEntityCore myEntity)
        {
            if (myEntity is IUpdateCalculatedFields)
            {
                (myEntity as IUpdateCalculatedFields).UpdateCalculatedFields();
            }
        }
        #region IDisposable Members

        /// <summary>
        /// Explicit implementation: it can only be reached through IDisposable, such as at the end
        /// of a using block.
        /// </summary>
        void IDisposable.Dispose()
        {
            StopListening();
        }

        #endregion
        #endregion
    }
}
