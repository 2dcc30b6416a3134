/*
 * Tracks an entity graph from a root entity and turns changes anywhere in it into one set of
 * events. StartObserving creates a GraphObserverLevel for the root. That level registers itself,
 * subscribes to its entity and recurses into child collections and related single entities,
 * depending on the listen level. Shared state lives here: the observed-entity list, a
 * child-to-parent map and the level for each entity. Levels read and write these fields directly
 * and raise events through the Raise methods. StopObserving detaches every registered level;
 * Dispose also sets the collections to null.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using SD.LLBLGen.Pro.ORMSupportClasses;
using System.ComponentModel;

namespace TorleVio.Framework.LLBLGen.old
{
    public class ChildrenObserver
    {

        #region Events


        public delegate void ChildChangedEventHandler(IEntityCore argEntity, IEntityCore argParentEntity);
        public delegate void SiblingFoundEventHandler(IEntityCore argEntity, IEntityCore argSibling, IEntityCore argParentEntity);

        public delegate void ChildCollectionFoundEventHandler(IEntityCore argEntity, IEntityCollectionCore argChildCollection, IEntityCore argParentEntity);

        public delegate void ChildCollectionEntityAddedEventHandler(IEntityCore argEntity, IEntityCore argChildEntity, IEntityCore argParentEntity);

        public delegate void ChildCollectionEntityRemovedEventHandler(IEntityCore argEntity, IEntityCore argChildEntity, IEntityCore argParentEntity);

        public delegate void ChildPropertyChangedEventHandler(IEntityCore argEntity, PropertyChangedEventArgs e, IEntityCore argParentEntity);
        public delegate void OnRecursingEventHandler(IEntityCore argEntity, CancelEventArgs e);

        #endregion

        #region Class Member Declarations
        /// <summary>
        /// The root's level does not subscribe to the root's own PropertyChanged, so only
        /// descendants raise ChildPropertyChanged and ChildChanged for property edits.
        /// </summary>
        internal IEntityCore myRootEntity = null;
        /// <summary>
        /// Children walks only child collections and ChildrenAndSiblings walks both kinds of
        /// relation. With Siblings, related single entities are walked and reported. The
        /// one-argument constructor uses ChildrenAndSiblings.
        /// </summary>
        internal LLBLGenCommon.ObserverListenLevel myListenTo;

        /// <summary>
        /// A level whose entity is already in this list does nothing, which keeps cycles in the
        /// graph from recursing forever.
        /// </summary>
        internal List<IEntityCore> myObservedEntities = new List<IEntityCore>();
        /// <summary>
        /// The first parent found for an entity wins; later levels for the same entity do not
        /// overwrite it. The root maps to null.
        /// </summary>
        internal Dictionary<IEntityCore, IEntityCore> myChildParentDictionary = new Dictionary<IEntityCore, IEntityCore>();
        /// <summary>
        /// The level that subscribed to each observed entity.
        /// </summary>
        internal Dictionary<IEntityCore, GraphObserverLevel> myLevels = new Dictionary<IEntityCore, GraphObserverLevel>();

        #endregion

        #region Class Constructor

        public ChildrenObserver(IEntityCore RootEntity)
            : this(RootEntity, LLBLGenCommon.ObserverListenLevel.ChildrenAndSiblings)
        {
        }

        public ChildrenObserver(IEntityCore RootEntity, LLBLGenCommon.ObserverListenLevel ListenTo)
        {
            myRootEntity = RootEntity;
            myListenTo = ListenTo;
        }

        #endregion

        #region Class Properties

        /// <summary>
        /// Returns the live dictionary.
        /// </summary>
        public Dictionary<IEntityCore, IEntityCore> ChildParentDictionary
        {
            get { return myChildParentDictionary; }
        }

        /// <summary>
        /// Returns the live list; after Dispose it is null.
        /// </summary>
        public IList<IEntityCore> GetObservedEntities()
        {
            return myObservedEntities;
        }

        #endregion

        #region Start / Stop Observing Region

        /// <summary>
        /// Starts the children observer by attaching the required EventHandlers.
        /// </summary>
        public void StartObserving()
        {
            // The instance is not kept; each level that subscribes is kept in myLevels, so
            // StopObserving can detach it.
            new GraphObserverLevel(this, myRootEntity, null);
        }

        /// <summary>
        /// Empties the observed list and the levels but keeps the child-parent map, so a later
        /// StartObserving keeps the earlier parent entries. Clearing myLevels lets the next walk
        /// add each entity again without a duplicate key.
        /// </summary>
        public void StopObserving()
        {
            foreach (GraphObserverLevel level in myLevels.Values) level.StopObserving();
            myLevels.Clear();
            myObservedEntities.Clear();
        }

        /// <summary>
        /// After this call the collections are null.
        /// </summary>
        public void Dispose()
        {
            // StartObserving must not be called after Dispose, because levels write to the
            // collections that are set to null here.
            StopObserving();

            myRootEntity = null;
            myObservedEntities = null;
            myChildParentDictionary = null;
        }

        #endregion

        #region GraphChanged region

        #region EventHandler
        public event ChildChangedEventHandler ChildChanged;
        public event ChildPropertyChangedEventHandler ChildPropertyChanged;
        public event ChildCollectionEntityAddedEventHandler ChildCollectionEntityAdded;
        public event ChildCollectionEntityRemovedEventHandler ChildCollectionEntityRemoved;
        public event ChildCollectionFoundEventHandler ChildCollectionFound;
        public event SiblingFoundEventHandler SiblingFound;
        /// <summary>
        /// A handler that sets Cancel stops that entity from being subscribed to or walked. The
        /// entity still enters the child-parent map.
        /// </summary>
        public event OnRecursingEventHandler OnRecursing;


        #endregion

        #region Raise Event Methods

        /// <summary>
        /// Each Raise method does nothing when no handler is attached; levels call them for the
        /// events they detect.
        /// </summary>
        internal void RaiseChildPropertyChangedEvent(IEntityCore argEntity, PropertyChangedEventArgs e, IEntityCore argParentEntity)
        {
            if (ChildPropertyChanged != null)
            {
                ChildPropertyChanged(argEntity, e, argParentEntity);
            }
        }

        internal void RaiseChildChangedEvent(IEntityCore argEntity, IEntityCore argParentEntity)
        {
            if (ChildChanged != null)
            {
                ChildChanged(argEntity, argParentEntity);
            }
        }

        internal void RaiseChildCollectionEntityAddedEvent(IEntityCore argEntity, IEntityCore argChildEntity, IEntityCore argParentEntity)
        {
            if (ChildCollectionEntityAdded != null)
            {
                ChildCollectionEntityAdded(argEntity, argChildEntity, argParentEntity);
            }
        }

        internal void RaiseChildCollectionEntityRemovedEvent(IEntityCore argEntity, IEntityCore argChildEntity, IEntityCore argParentEntity)
        {
            if (ChildCollectionEntityRemoved != null)
            {
                ChildCollectionEntityRemoved(argEntity, argChildEntity, argParentEntity);
            }
        }

        internal void RaiseChildCollectionFoundEvent(IEntityCore argEntity, IEntityCollectionCore argChildCollection, IEntityCore argParentEntity)
        {
            if (ChildCollectionFound != null)
            {
                ChildCollectionFound(argEntity, argChildCollection, argParentEntity);
            }
        }

        internal void RaiseSiblingFoundEvent(IEntityCore argEntity, IEntityCore argSibling, IEntityCore argParentEntity)
        {
            if (SiblingFound != null)
            {
                SiblingFound(argEntity, argSibling, argParentEntity);
            }
        }

        internal void RaiseOnRecursingEvent(IEntityCore argEntity, CancelEventArgs e)
        {
            if (OnRecursing != null)
            {
                OnRecursing(argEntity, e);
            }
        }
        #endregion

        #endregion
    }
}
