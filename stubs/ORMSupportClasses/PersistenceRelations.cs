// Stand-in for the ORM runtime's database, written from this code's callers (not the product's
// source). The relation parts of the in-memory store (see PersistenceStore.cs): a recursive save walks
// the navigators the entity's relations name (MappedFieldName) and keeps foreign keys in step with the
// saved parents' keys; a bucket's relations inner-join stored rows (foreign key values equal to primary
// key values); a prefetch path loads copies of related stored entities into the fetched entities'
// navigators.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace SD.LLBLGen.Pro.ORMSupportClasses
{
	internal static partial class InMemoryStore
	{
		/// <summary>Saves first the entities the entity refers to (its relations' PK sides) and takes
		/// their keys into its foreign key fields.</summary>
		static partial void SaveParents(IEntityCore entity, bool refetch, StoreTransaction transaction, HashSet<IEntityCore> done)
		{
			foreach(KeyValuePair<IEntityRelation, object> pair in RelatedOf(entity))
			{
				IEntityCore parent = pair.Value as IEntityCore;
				if(parent != null && !pair.Key.StartEntityIsPkSide)
				{
					SaveGraph(parent, refetch, true, transaction, done);
					SyncForeignKey(entity, pair.Key, parent);
				}
			}
		}

		/// <summary>Saves the entities on the FK side of the entity's relations (related collections or
		/// a single related entity) after giving them the entity's key.</summary>
		static partial void SaveChildren(IEntityCore entity, bool refetch, StoreTransaction transaction, HashSet<IEntityCore> done)
		{
			foreach(KeyValuePair<IEntityRelation, object> pair in RelatedOf(entity))
			{
				if(!pair.Key.StartEntityIsPkSide)
				{
					continue;
				}
				IEnumerable children = pair.Value as IEntityCollectionCore;
				if(children == null && pair.Value is IEntityCore)
				{
					children = new IEntityCore[] { (IEntityCore)pair.Value };
				}
				if(children != null)
				{
					foreach(IEntityCore child in new List<IEntityCore>(Cast(children)))
					{
						if(pair.Key.TypeOfRelation != RelationType.ManyToMany)
						{
							SyncForeignKey(child, pair.Key, entity);
						}
						SaveGraph(child, refetch, true, transaction, done);
					}
				}
			}
		}

		private static IEnumerable<IEntityCore> Cast(IEnumerable items)
		{
			foreach(object item in items)
			{
				yield return (IEntityCore)item;
			}
		}

		/// <summary>Each relation of the entity with the related entity or collection its navigator
		/// holds (relations without a navigator or with an empty one are left out).</summary>
		internal static List<KeyValuePair<IEntityRelation, object>> RelatedOf(IEntityCore entity)
		{
			List<KeyValuePair<IEntityRelation, object>> toReturn = new List<KeyValuePair<IEntityRelation, object>>();
			foreach(IEntityRelation relation in entity.GetAllRelations())
			{
				if(string.IsNullOrEmpty(relation.MappedFieldName))
				{
					continue;
				}
				PropertyInfo navigator = entity.GetType().GetProperty(relation.MappedFieldName);
				object value = navigator == null ? null : navigator.GetValue(entity, null);
				if(value != null)
				{
					toReturn.Add(new KeyValuePair<IEntityRelation, object>(relation, value));
				}
			}
			return toReturn;
		}

		/// <summary>Writes the parent's key values into the entity's foreign key fields of the
		/// relation (the entity is the relation's start, on the FK side).</summary>
		private static void SyncForeignKey(IEntityCore entity, IEntityRelation relation, IEntityCore parent)
		{
			List<IEntityFieldCore> fkFields = relation.GetAllFKEntityFieldCoreObjects();
			List<IEntityFieldCore> pkFields = relation.GetAllPKEntityFieldCoreObjects();
			for(int i = 0; i < fkFields.Count; i++)
			{
				object value = parent.GetFieldByName(pkFields[i].Name).CurrentValue;
				if(!Object.Equals(entity.GetFieldByName(fkFields[i].Name).CurrentValue, value))
				{
					entity.SetNewFieldValue(fkFields[i].Name, value);
				}
			}
		}
	}

	internal static partial class StoreQuery
	{
		static partial void JoinOver(ref List<JoinedRow> rows, IEntityRelation relation)
		{
			List<IEntityFieldCore> pkFields = relation.GetAllPKEntityFieldCoreObjects();
			List<IEntityFieldCore> fkFields = relation.GetAllFKEntityFieldCoreObjects();
			string pkName = pkFields[0].ContainingObjectName;
			string fkName = fkFields[0].ContainingObjectName;
			List<JoinedRow> toReturn = new List<JoinedRow>();
			foreach(JoinedRow row in rows)
			{
				bool hasPk = row.ContainsKey(pkName);
				bool hasFk = row.ContainsKey(fkName);
				if(hasPk && hasFk)
				{
					if(KeysMatch(row[pkName], pkFields, row[fkName], fkFields))
					{
						toReturn.Add(row);
					}
					continue;
				}
				string otherName = hasPk ? fkName : pkName;
				foreach(IEntityCore other in InMemoryStore.SelectByName(otherName))
				{
					bool match = hasPk ? KeysMatch(row[pkName], pkFields, other, fkFields) : (hasFk && KeysMatch(other, pkFields, row[fkName], fkFields));
					if(match)
					{
						JoinedRow joined = new JoinedRow(row);
						joined[otherName] = other;
						toReturn.Add(joined);
					}
				}
			}
			rows = toReturn;
		}

		private static bool KeysMatch(IEntityCore pkSide, List<IEntityFieldCore> pkFields, IEntityCore fkSide, List<IEntityFieldCore> fkFields)
		{
			for(int i = 0; i < pkFields.Count; i++)
			{
				object value = pkSide.GetFieldByName(pkFields[i].Name).CurrentValue;
				if(value == null || !Object.Equals(value, fkSide.GetFieldByName(fkFields[i].Name).CurrentValue))
				{
					return false;
				}
			}
			return true;
		}
	}

	public partial class PrefetchPath2
	{
		/// <summary>Loads, for each fetched entity, copies of the stored entities related over the
		/// relation into its navigator: added to a collection navigator, set on a single one.</summary>
		static partial void FetchRelated(IEntityRelation relation, IList<IEntityCore> fetched)
		{
			List<IEntityFieldCore> startFields = relation.StartEntityIsPkSide ? relation.GetAllPKEntityFieldCoreObjects() : relation.GetAllFKEntityFieldCoreObjects();
			List<IEntityFieldCore> endFields = relation.StartEntityIsPkSide ? relation.GetAllFKEntityFieldCoreObjects() : relation.GetAllPKEntityFieldCoreObjects();
			List<IEntityCore> candidates = InMemoryStore.SelectByName(endFields[0].ContainingObjectName);
			foreach(IEntityCore entity in fetched)
			{
				PropertyInfo navigator = entity.GetType().GetProperty(relation.MappedFieldName);
				foreach(IEntityCore candidate in candidates)
				{
					if(!Related(entity, startFields, candidate, endFields))
					{
						continue;
					}
					IEntityCore copy = InMemoryStore.CopyOf(candidate);
					IList collection = navigator.GetValue(entity, null) as IList;
					if(typeof(IEntityCollectionCore).IsAssignableFrom(navigator.PropertyType) && collection != null)
					{
						collection.Add(copy);
					}
					else
					{
						navigator.SetValue(entity, copy, null);
					}
				}
			}
		}

		private static bool Related(IEntityCore entity, List<IEntityFieldCore> startFields, IEntityCore candidate, List<IEntityFieldCore> endFields)
		{
			for(int i = 0; i < startFields.Count; i++)
			{
				object value = entity.GetFieldByName(startFields[i].Name).CurrentValue;
				if(value == null || !Object.Equals(value, candidate.GetFieldByName(endFields[i].Name).CurrentValue))
				{
					return false;
				}
			}
			return true;
		}
	}
}
