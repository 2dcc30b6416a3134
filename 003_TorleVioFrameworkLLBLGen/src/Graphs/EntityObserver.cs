namespace TorleVio.Framework.LLBLGen.Graphs
{
	using TorleVio.Framework.LLBLGen.Graph;
	using TorleVio.Framework.Support.Refection;
	using SD.LLBLGen.Pro.ORMSupportClasses;
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Linq;

	/// <summary>
	/// Watches one entity, keeping its last known field values and parent links so each change can
	/// be reported with both old and new values to the owning GraphObserver.
	/// </summary>
	public class EntityObserver : IDisposable
	{
		private GraphObserver myGraphObserver;
		private IGraphManagedEntity myEntity;
		private EntityHistoryState myLastEntityState;

		private List<string> InMemoryProperties = new List<string>();
		/// <summary>
		/// narrow list of relations that this object cares about
		/// </summary>
		private IDictionary<string, EntityRelationSummary> myRelations;

		private List<CollectionObserver> myCollections = new List<CollectionObserver>();

		public EntityObserver(IGraphManagedEntity argEntity, GraphObserver argGraphObserver)
		{
			myEntity = argEntity;

			myGraphObserver = argGraphObserver;

			myRelations = LLBLGenCommon.GetRelationSummaries(myEntity);

			myLastEntityState = CreateInitialEntityHistoryState();

			AttachToCollections();

			// Subscribed last, so the handler never runs before the history state exists.
			myEntity.PropertyChanged += EntityPropertyChangedHandler;
		}

		/// <summary>
		/// Returns null for any property that was never recorded, rather than failing.
		/// </summary>
		private object GetOldFieldValue(string PropertyName)
		{
			//the object that we observe doesnt do change tracking
			//it can still go back and find the old value
			if (myLastEntityState.FieldValues.ContainsKey(PropertyName))
			{
				return myLastEntityState.FieldValues[PropertyName];
			}

			return null;
		}

		private IList<IEntityFieldCore> GetOldForeignKeys(IList<IEntityFieldCore> myKeys)
		{

			var returnValue = new List<IEntityFieldCore>();

			foreach (var item in myKeys)
			{
				// Each key is cloned because GetAllFKEntityFieldCoreObjects returns the entity's
				// live fields, which already hold the new value; writing the old value onto them
				// would overwrite the entity's data.
				var newKey = item.Clone();
				newKey.CurrentValue = GetOldFieldValue(item.Name);

				returnValue.Add(newKey);
			}

			return returnValue;
		}

		private void EntityPropertyChangedHandler(object sender, PropertyChangedEventArgs e)
		{
			var entity = (IGraphManagedEntity)sender;

			// Property names that match a relation are parent changes; every other name is treated
			// as a field change.
			if (myRelations.ContainsKey(e.PropertyName))
			{
				ParentChangedHandler(entity, e.PropertyName);
			}
			else
			{
				FieldChangedHandler(entity, e.PropertyName);
			}
		}

		private void ParentChangedHandler(IGraphManagedEntity myEntity, string PropertyName)
		{
			var myRelation = myRelations[PropertyName];
			var myCurrentParentEntity = (IGraphManagedEntity)LLBLGenCommon.GetRelatedEntity(myEntity, myRelation.Relation, true);

			var myOldParentEntity = (IGraphManagedEntity)myLastEntityState.ParentEntities[myRelation.Relation.MappedFieldName];
			var myForeignKeys = LLBLGenCommon.GetEntityFields(myEntity, myRelation.Relation.GetAllFKEntityFieldCoreObjects());

			GraphActionParentChangedArgs graphEventArgs = null;

			if (myRelation.ParentChangedMethod == LLBLGenCommon.EntityDataSourceSpecification.ByEntity)
			{
				//fire the event to let everyone know that the parent has changed
				graphEventArgs = new GraphActionParentChangedArgs(myEntity, myRelation.Relation, myCurrentParentEntity, myOldParentEntity);
			}
			else
			{
				//use the foreign keys
				//we are listening to the event but the data has already changed, 
				//so we need to use the record copy
				//when using GetAllFKEntityFieldCoreObjects, we get back a list of the key fields
				//from the entity, not a copy.
				var myForeignKeysOriginalValues = GetOldForeignKeys(myForeignKeys);

				graphEventArgs = new GraphActionParentChangedArgs(myEntity, myRelation.Relation, myForeignKeys, myForeignKeysOriginalValues);
			}

			//save forward for next event
			//we only care about the specific relation that has changed
			myLastEntityState.ParentEntities[PropertyName] = myCurrentParentEntity;

			// Records the new foreign key values so that the next parent change for this relation
			// reports them as the originals.
			foreach (var fk in myForeignKeys)
			{
				myLastEntityState.FieldValues[fk.Name] = fk.CurrentValue;
			}

			myGraphObserver.FireEventParentChanged(graphEventArgs);

		}

		private void FieldChangedHandler(IGraphManagedEntity myEntity, string PropertyName)
		{
			var myOriginalValue = GetOldFieldValue(PropertyName);

			// A property absent from the entity's fields at construction is treated as in-memory
			// only from now on; its first report carries null as the old value.
			if (!myLastEntityState.FieldValues.ContainsKey(PropertyName))
			{
				InMemoryProperties.Add(PropertyName);
				myLastEntityState.FieldValues.Add(PropertyName, null);
			}

			//if this is an in-memory-only field, then read the value from the property instead of CurrentValue
			int fieldIndex = -1;
			bool isPersistentField = false;

			object myNewValue = null;

			if (InMemoryProperties.Contains(PropertyName))
			{
				myNewValue = ReflectionHelper.GetPropertyValue(myEntity, PropertyName);
			}
			else
			{
				var myField = LLBLGenCommon.GetEntityField(myEntity, PropertyName);
				myNewValue = myField.CurrentValue;
				fieldIndex = myField.FieldIndex;
				isPersistentField = true;
			}

			// Stored before the event fires so the next change to this property reports the value
			// just read as its old value.
			myLastEntityState.FieldValues[PropertyName] = myNewValue;

			GraphActionFieldChangedArgs graphEventArgs = new GraphActionFieldChangedArgs(myEntity, PropertyName, fieldIndex, myNewValue, myOriginalValue, isPersistentField);

			myGraphObserver.FireEventFieldChanged(graphEventArgs);
		}

		private void AttachToCollections()
		{
			foreach (EntityRelationSummary item in this.myRelations.Values)
			{
				// Only non-sibling child relations get a collection observer.
				if (item.isSibling == false
						&& item.RelationType == LLBLGenCommon.RelationDirection.MyChild)
				{
					IEntityCollectionCore myCollection = LLBLGenCommon.GetRelatedEntityCollection(myEntity, item.Relation, true);

					CollectionObserver observer = new CollectionObserver(myCollection, this, item.Relation);

					myCollections.Add(observer);
				}
			}
		}

		public IGraphManagedEntity Entity
		{
			get { return myEntity; }
		}

		public GraphObserver GraphObserver
		{
			get { return myGraphObserver; }
		}

		public IList<CollectionObserver> Collections
		{
			get { return myCollections; }
		}

		/// <summary>
		/// Initial starting point for the monitor
		/// </summary>
		private EntityHistoryState CreateInitialEntityHistoryState()
		{
			EntityHistoryState state = new EntityHistoryState();

			//get fields
			Dictionary<string, object> myFields = new Dictionary<string, object>();

			foreach (var item in myEntity.Fields)
			{
				// If two fields share a name, only the first one's value is kept.
				if (!myFields.ContainsKey(item.Name))
				{
					myFields.Add(item.Name, item.CurrentValue);
				}
			}

			//get parents
			Dictionary<string, IEntityCore> parents = new Dictionary<string, IEntityCore>();
			var myRelatedParents = LLBLGenCommon.GetParentEntities(myEntity, true, true);

			foreach (IEntityRelation item in myRelatedParents.Keys)
			{
				var parentEntity = (IGraphManagedEntity)myRelatedParents[item];

				string name = item.MappedFieldName;

				// Parents without a mapped field name cannot be keyed, so they are not tracked.
				if (!string.IsNullOrEmpty(name))
				{
					parents.Add(item.MappedFieldName, parentEntity);
				}
			}

			//store the states
			state.FieldValues = myFields;
			state.ParentEntities = parents;

			return state;
		}

		#region IDisposable Support

		private bool disposedValue = false; // To detect redundant calls

		protected virtual void Dispose(bool disposing)
		{
			if (!disposedValue)
			{
				if (disposing)
				{
					myEntity.PropertyChanged -= EntityPropertyChangedHandler;
					foreach (CollectionObserver observer in myCollections)
					{
						observer.Dispose();
					}
				}

				myCollections = null;
				myEntity = null;
				myGraphObserver = null;
			}

			disposedValue = true;
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion IDisposable Support
	}
}
