// Stand-in for the ORM runtime, written from this code's callers (not the product's source).
// Serialization of entities: EntityBase2's ISerializable round trip keeps the field values and
// flags, Fields.State, IsNew, IsDirty and the ObjectID (event handlers are not written). SerializationHelper
// chooses the form: Fast writes the values alone and rebuilds the fields from the entity's factory;
// otherwise the fields object is written whole and FixupDeserialization rebinds it to the shared
// field metadata.
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SD.LLBLGen.Pro.ORMSupportClasses
{
	public enum SerializationOptimization { None, Fast }

	public static partial class SerializationHelper
	{
		public static SerializationOptimization Optimization { get; set; }
	}

	public abstract partial class EntityBase2 : ISerializable
	{
		protected EntityBase2(SerializationInfo info, StreamingContext context)
		{
			_entityName = info.GetString("_entityName");
			_objectID = (Guid)info.GetValue("_objectID", typeof(Guid));
			_isNew = info.GetBoolean("_isNew");
			if((SerializationOptimization)info.GetInt32("_optimization") == SerializationOptimization.Fast)
			{
				_fields = CreateEntityFactory().CreateFields();
				object[] currentValues = (object[])info.GetValue("_currentValues", typeof(object[]));
				object[] dbValues = (object[])info.GetValue("_dbValues", typeof(object[]));
				bool[] changed = (bool[])info.GetValue("_isChanged", typeof(bool[]));
				bool[] isNull = (bool[])info.GetValue("_isNull", typeof(bool[]));
				for(int i = 0; i < _fields.Count; i++)
				{
					RestoreField(_fields[i], currentValues[i], dbValues[i], changed[i], isNull[i]);
				}
			}
			else
			{
				_fields = (IEntityFields2)info.GetValue("_fields", typeof(object));
			}
			_fields.IsDirty = info.GetBoolean("_isDirty");
			_fields.State = (EntityState)info.GetInt32("_state");

			IEntityCollection2[] memberCollections = (IEntityCollection2[])info.GetValue("_memberCollections", typeof(IEntityCollection2[]));
			Queue<IEntityCollection2> collectionsQueue;
			if(memberCollections != null)
			{
				collectionsQueue = new Queue<IEntityCollection2>(memberCollections);
			}
			else
			{
				collectionsQueue = new Queue<IEntityCollection2>();
				CreateMemberEntityCollectionsQueue(collectionsQueue, new Queue<bool>());
			}
			GetFromMemberEntityCollectionsQueue(collectionsQueue);
			ReadRelatedDataFromInfo(info);
		}

		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			SerializationOptimization optimization = SerializationHelper.Optimization;
			info.AddValue("_entityName", _entityName);
			info.AddValue("_objectID", _objectID);
			info.AddValue("_isNew", _isNew);
			info.AddValue("_isDirty", _fields.IsDirty);
			info.AddValue("_state", (int)_fields.State);
			info.AddValue("_optimization", (int)optimization);
			if(optimization == SerializationOptimization.Fast)
			{
				int count = _fields.Count;
				object[] currentValues = new object[count];
				object[] dbValues = new object[count];
				bool[] changed = new bool[count];
				bool[] isNull = new bool[count];
				for(int i = 0; i < count; i++)
				{
					currentValues[i] = _fields[i].CurrentValue;
					dbValues[i] = _fields[i].DbValue;
					changed[i] = _fields[i].IsChanged;
					isNull[i] = _fields[i].IsNull;
				}
				info.AddValue("_currentValues", currentValues);
				info.AddValue("_dbValues", dbValues);
				info.AddValue("_isChanged", changed);
				info.AddValue("_isNull", isNull);
			}
			else
			{
				info.AddValue("_fields", _fields);
			}

			IEntityCollection2[] memberCollections = null;
			if(HasPopulatedMemberEntityCollections())
			{
				Queue<IEntityCollection2> collectionsQueue = new Queue<IEntityCollection2>();
				AddToMemberEntityCollectionsQueue(collectionsQueue);
				memberCollections = collectionsQueue.ToArray();
			}
			info.AddValue("_memberCollections", memberCollections, typeof(IEntityCollection2[]));
			AddRelatedDataToInfo(info);
		}

		/// <summary>Replaces the deserialized fields by a new set built on the provider's shared field
		/// infos, carrying over values, flags, IsDirty and State.</summary>
		protected void FixupDeserialization(IFieldInfoProvider fieldInfoProvider)
		{
			IEntityFields2 fields = fieldInfoProvider.GetEntityFields(GetInheritanceInfoProvider(), _entityName);
			if(fields == null || fields.Count != _fields.Count)
			{
				return;
			}
			for(int i = 0; i < fields.Count; i++)
			{
				IEntityField2 old = _fields[i];
				RestoreField(fields[i], old.CurrentValue, old.DbValue, old.IsChanged, old.IsNull);
			}
			fields.IsDirty = _fields.IsDirty;
			fields.State = _fields.State;
			_fields = fields;
		}

		private static void RestoreField(IEntityField2 field, object currentValue, object dbValue, bool isChanged, bool isNull)
		{
			field.ForcedCurrentValueWrite(currentValue, dbValue);
			field.IsChanged = isChanged;
			field.IsNull = isNull;
		}

		#region Member entity collections, written with the entity; an entity without them has none
		protected virtual bool HasPopulatedMemberEntityCollections() { return false; }
		protected virtual void AddToMemberEntityCollectionsQueue(Queue<IEntityCollection2> collectionsQueue) { }
		protected virtual void GetFromMemberEntityCollectionsQueue(Queue<IEntityCollection2> collectionsQueue) { }
		protected virtual void CreateMemberEntityCollectionsQueue(Queue<IEntityCollection2> collectionsQueue, Queue<bool> requiredQueue) { }
		#endregion
	}
}
