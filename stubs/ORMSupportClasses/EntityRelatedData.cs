// Stand-in for the ORM runtime, written from this code's callers (not the product's source).
// Related entities of adapter-template entities. EntityBase2 keeps, per navigator name (the
// relation's MappedFieldName), the related entity (m:1, 1:1) or the member collection (1:n, m:n)
// and keeps both ends in sync: setting a navigator writes the foreign key fields, adds the entity to
// the other end's collection (and takes it out of the old one) and raises PropertyChanged with the
// navigator name; adding to or removing from a member collection sets or clears the navigator of the
// entity added or removed; changing a foreign key field to a value the related entity does not
// have drops the navigator. Related entities and collections go with the entity when it is
// serialized, so a clone of one entity copies its whole graph.
//
// A hand-written entity calls, from its constructor, AddMemberEntityCollection(name, collection)
// for each 1:n navigator; its navigator properties read GetRelatedEntity(name) /
// GetMemberEntityCollection(name) and set SetRelatedEntityNavigator(value, name); GetAllRelations
// returns its relations (EntityRelation), whose MappedFieldName is the navigator name.
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SD.LLBLGen.Pro.ORMSupportClasses
{
	public abstract partial class EntityBase2 : IDeserializationCallback
	{
		private Dictionary<string, IEntity2> _relatedEntities = new Dictionary<string, IEntity2>();
		private Dictionary<string, IEntityCollection2> _memberCollections = new Dictionary<string, IEntityCollection2>();
		// Read by the deserialization constructor, taken in once the whole graph is read.
		[NonSerialized]
		private string[] _deserializedRelatedNames;
		[NonSerialized]
		private object[] _deserializedRelatedValues;

		/// <summary>Registers the collection behind a 1:n (or m:n) navigator.</summary>
		protected void AddMemberEntityCollection(string navigatorName, IEntityCollection2 collection)
		{
			_memberCollections[navigatorName] = collection;
			collection.EntityAdded -= OnMemberCollectionEntityAdded;
			collection.EntityAdded += OnMemberCollectionEntityAdded;
			collection.EntityRemoved -= OnMemberCollectionEntityRemoved;
			collection.EntityRemoved += OnMemberCollectionEntityRemoved;
		}

		protected IEntityCollection2 GetMemberEntityCollection(string navigatorName)
		{
			IEntityCollection2 collection;
			_memberCollections.TryGetValue(navigatorName, out collection);
			return collection;
		}

		/// <summary>The entity a m:1 / 1:1 navigator points to; null when none.</summary>
		protected IEntity2 GetRelatedEntity(string navigatorName)
		{
			IEntity2 related;
			_relatedEntities.TryGetValue(navigatorName, out related);
			return related;
		}

		/// <summary>Sets a m:1 / 1:1 navigator (null clears it) and syncs FK fields and the other end.</summary>
		protected void SetRelatedEntityNavigator(IEntity2 relatedEntity, string navigatorName)
		{
			IEntityRelation relation = GetRelationByNavigator(navigatorName);
			IEntity2 old = GetRelatedEntity(navigatorName);
			if(Object.ReferenceEquals(old, relatedEntity))
			{
				return;
			}
			if(relatedEntity == null)
			{
				_relatedEntities.Remove(navigatorName);
			}
			else
			{
				_relatedEntities[navigatorName] = relatedEntity;
			}
			if(old != null)
			{
				DetachFromOtherEnd((EntityBase2)old, relation);
			}
			if(!relation.StartEntityIsPkSide)
			{
				for(int i = 0; i < relation.AmountFields; i++)
				{
					object pkValue = (relatedEntity == null) ? null : relatedEntity.GetCurrentFieldValue(relation.GetPKEntityFieldCore(i).FieldIndex);
					SetValue(relation.GetFKEntityFieldCore(i).FieldIndex, pkValue);
				}
			}
			OnPropertyChanged(navigatorName);
			if(relatedEntity != null)
			{
				AttachToOtherEnd((EntityBase2)relatedEntity, relation);
			}
		}

		private IEntityRelation GetRelationByNavigator(string navigatorName)
		{
			foreach(IEntityRelation relation in GetAllRelations())
			{
				if(relation.MappedFieldName == navigatorName)
				{
					return relation;
				}
			}
			throw new ArgumentException(string.Format("'{0}' is not a navigator of '{1}'.", navigatorName, LLBLGenProEntityName));
		}

		/// <summary>The relation of other that joins the same fields from the other end; null when
		/// other has no navigator back.</summary>
		private static IEntityRelation GetOppositeRelation(EntityBase2 other, IEntityRelation relation)
		{
			EntityRelation entityRelation = relation as EntityRelation;
			foreach(IEntityRelation candidate in other.GetAllRelations())
			{
				if(entityRelation != null && entityRelation.IsOppositeOf(candidate) && !string.IsNullOrEmpty(candidate.MappedFieldName))
				{
					return candidate;
				}
			}
			return null;
		}

		private void AttachToOtherEnd(EntityBase2 other, IEntityRelation relation)
		{
			IEntityRelation opposite = GetOppositeRelation(other, relation);
			if(opposite == null)
			{
				return;
			}
			other.AddToNavigator(this, opposite.MappedFieldName);
		}

		private void DetachFromOtherEnd(EntityBase2 other, IEntityRelation relation)
		{
			IEntityRelation opposite = GetOppositeRelation(other, relation);
			if(opposite == null)
			{
				return;
			}
			other.RemoveFromNavigator(this, opposite.MappedFieldName);
		}

		// The work of SetRelatedEntity / UnsetRelatedEntity, kept out of them so that syncing the other
		// end does not go through a subclass's override of those.
		private void AddToNavigator(IEntity2 relatedEntity, string navigatorName)
		{
			IEntityCollection2 collection = GetMemberEntityCollection(navigatorName);
			if(collection == null)
			{
				SetRelatedEntityNavigator(relatedEntity, navigatorName);
			}
			else if(IndexOfInstance(collection, relatedEntity) < 0)
			{
				collection.Add(relatedEntity);
			}
		}

		private void RemoveFromNavigator(IEntity2 relatedEntity, string navigatorName)
		{
			IEntityCollection2 collection = GetMemberEntityCollection(navigatorName);
			if(collection != null)
			{
				int index = IndexOfInstance(collection, relatedEntity);
				if(index >= 0)
				{
					collection.RemoveAt(index);
				}
			}
			else if(Object.ReferenceEquals(GetRelatedEntity(navigatorName), relatedEntity))
			{
				SetRelatedEntityNavigator(null, navigatorName);
			}
		}

		// By instance: entities equal by primary key may be different instances.
		private static int IndexOfInstance(IEntityCollection2 collection, IEntity2 entity)
		{
			for(int i = 0; i < collection.Count; i++)
			{
				if(Object.ReferenceEquals(collection[i], entity))
				{
					return i;
				}
			}
			return -1;
		}

		private string GetNavigatorOfCollection(object collection)
		{
			foreach(KeyValuePair<string, IEntityCollection2> pair in _memberCollections)
			{
				if(Object.ReferenceEquals(pair.Value, collection))
				{
					return pair.Key;
				}
			}
			return null;
		}

		/// <summary>The relation back from the entity added to or removed from a member collection; null
		/// when sender is none of this entity's member collections, the entity is no EntityBase2, or it
		/// has no navigator back.</summary>
		private IEntityRelation GetOppositeOfMemberCollection(object sender, CollectionChangedEventArgs e, out EntityBase2 involved)
		{
			string navigatorName = GetNavigatorOfCollection(sender);
			involved = e.InvolvedEntity as EntityBase2;
			if(navigatorName == null || involved == null)
			{
				return null;
			}
			return GetOppositeRelation(involved, GetRelationByNavigator(navigatorName));
		}

		private void OnMemberCollectionEntityAdded(object sender, CollectionChangedEventArgs e)
		{
			EntityBase2 added;
			IEntityRelation opposite = GetOppositeOfMemberCollection(sender, e, out added);
			if(opposite != null && added.GetMemberEntityCollection(opposite.MappedFieldName) == null)
			{
				added.SetRelatedEntityNavigator(this, opposite.MappedFieldName);
			}
		}

		private void OnMemberCollectionEntityRemoved(object sender, CollectionChangedEventArgs e)
		{
			EntityBase2 removed;
			IEntityRelation opposite = GetOppositeOfMemberCollection(sender, e, out removed);
			if(opposite != null && Object.ReferenceEquals(removed.GetRelatedEntity(opposite.MappedFieldName), this))
			{
				removed.SetRelatedEntityNavigator(null, opposite.MappedFieldName);
			}
		}

		/// <summary>After a foreign key field changed: drops each navigator whose entity no longer
		/// has the primary key the foreign key fields hold, and returns their names.</summary>
		private List<string> DesyncRelatedEntities(IEntityFieldCore foreignKeyField)
		{
			List<string> dropped = new List<string>();
			foreach(IEntityRelation relation in GetAllRelations())
			{
				IEntity2 related;
				if(relation.StartEntityIsPkSide || relation.MappedFieldName == null || !_relatedEntities.TryGetValue(relation.MappedFieldName, out related))
				{
					continue;
				}
				for(int i = 0; i < relation.AmountFields; i++)
				{
					if(relation.GetFKEntityFieldCore(i).Name == foreignKeyField.Name
						&& !Object.Equals(foreignKeyField.CurrentValue, related.GetCurrentFieldValue(relation.GetPKEntityFieldCore(i).FieldIndex)))
					{
						_relatedEntities.Remove(relation.MappedFieldName);
						DetachFromOtherEnd((EntityBase2)related, relation);
						dropped.Add(relation.MappedFieldName);
						break;
					}
				}
			}
			return dropped;
		}

		#region Relation members generated code overrides or calls
		public virtual void SetRelatedEntityProperty(string propertyName, IEntity2 entity)
		{
			SetRelatedEntityNavigator(entity, propertyName);
		}

		/// <summary>Adds the entity to the member collection of that name, or sets that navigator to it.</summary>
		public virtual void SetRelatedEntity(IEntity2 relatedEntity, string fieldName)
		{
			AddToNavigator(relatedEntity, fieldName);
		}

		/// <summary>Takes the entity out of the member collection of that name, or clears that navigator when it points to it.</summary>
		public virtual void UnsetRelatedEntity(IEntity2 relatedEntity, string fieldName, bool signalRelatedEntityManyToOne)
		{
			RemoveFromNavigator(relatedEntity, fieldName);
		}

		public virtual RelationCollection GetRelationsForFieldOfType(string fieldName)
		{
			RelationCollection toReturn = new RelationCollection();
			foreach(IEntityRelation relation in GetAllRelations())
			{
				if(relation.MappedFieldName == fieldName)
				{
					toReturn.Add(relation);
				}
			}
			return toReturn;
		}

		/// <summary>The related entities this entity holds foreign keys to.</summary>
		public virtual List<IEntity2> GetDependingRelatedEntities()
		{
			return GetRelatedEntitiesOnSide(false);
		}

		/// <summary>The single related entities holding foreign keys to this entity (1:1).</summary>
		public virtual List<IEntity2> GetDependentRelatedEntities()
		{
			return GetRelatedEntitiesOnSide(true);
		}

		private List<IEntity2> GetRelatedEntitiesOnSide(bool startEntityIsPkSide)
		{
			List<IEntity2> toReturn = new List<IEntity2>();
			foreach(IEntityRelation relation in GetAllRelations())
			{
				IEntity2 related;
				if(relation.StartEntityIsPkSide == startEntityIsPkSide && relation.MappedFieldName != null && _relatedEntities.TryGetValue(relation.MappedFieldName, out related))
				{
					toReturn.Add(related);
				}
			}
			return toReturn;
		}

		public virtual List<IEntityCollection2> GetMemberEntityCollections()
		{
			return new List<IEntityCollection2>(_memberCollections.Values);
		}

		/// <summary>Per navigator of the entity's relations: the related entity (null when none) or the member collection.</summary>
		public virtual Dictionary<string, object> GetRelatedData()
		{
			Dictionary<string, object> toReturn = new Dictionary<string, object>();
			foreach(IEntityRelation relation in GetAllRelations())
			{
				if(!string.IsNullOrEmpty(relation.MappedFieldName))
				{
					IEntityCollection2 collection = GetMemberEntityCollection(relation.MappedFieldName);
					toReturn[relation.MappedFieldName] = (collection != null) ? (object)collection : GetRelatedEntity(relation.MappedFieldName);
				}
			}
			return toReturn;
		}
		#endregion

		/// <summary>Writes the related entities and member collections with the entity.</summary>
		private void AddRelatedDataToInfo(SerializationInfo info)
		{
			List<string> names = new List<string>();
			List<object> values = new List<object>();
			foreach(KeyValuePair<string, IEntity2> pair in _relatedEntities)
			{
				names.Add(pair.Key);
				values.Add(pair.Value);
			}
			foreach(KeyValuePair<string, IEntityCollection2> pair in _memberCollections)
			{
				names.Add(pair.Key);
				values.Add(pair.Value);
			}
			info.AddValue("_relatedNames", names.ToArray());
			info.AddValue("_relatedValues", values.ToArray());
		}

		private void ReadRelatedDataFromInfo(SerializationInfo info)
		{
			_deserializedRelatedNames = (string[])info.GetValue("_relatedNames", typeof(string[]));
			_deserializedRelatedValues = (object[])info.GetValue("_relatedValues", typeof(object[]));
		}

		void IDeserializationCallback.OnDeserialization(object sender)
		{
			if(_deserializedRelatedNames == null)
			{
				return;
			}
			for(int i = 0; i < _deserializedRelatedNames.Length; i++)
			{
				IEntityCollection2 collection = _deserializedRelatedValues[i] as IEntityCollection2;
				if(collection != null)
				{
					AddMemberEntityCollection(_deserializedRelatedNames[i], collection);
				}
				else
				{
					_relatedEntities[_deserializedRelatedNames[i]] = (IEntity2)_deserializedRelatedValues[i];
				}
			}
			_deserializedRelatedNames = null;
			_deserializedRelatedValues = null;
		}
	}
}
