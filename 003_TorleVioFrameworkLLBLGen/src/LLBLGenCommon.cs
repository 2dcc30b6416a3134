/*
 * Static helpers for LLBLGen Pro entities and collections that behave the same for the
 * self-servicing and the adapter styles. Most methods first ask GetDataAccessType, or its twin
 * GetEntityClassType, which style an object uses, then cast to that style's interface and call the
 * style-specific member. Entities are usually built by reflection and then re-created through
 * their own factory, and collections through the factory of a template entity or collection.
 * Relation helpers classify each relation as parent, child or sibling and read or set the related
 * member by its mapped field name; the removal, cascade-delete and placeholder-entity routines
 * build on them. Matching helpers compare fields, values, relations and whole entities, and
 * GetEntityInCollection serves both clone lookups and the delegate filters from
 * CreateEntityFilter. The only shared state is a lock-guarded cache from entity type to audit
 * relation field name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SD.LLBLGen.Pro.ORMSupportClasses;
using TorleVio.Framework.LLBLGen.Helpers;
using TorleVio.Framework.LLBLGen.Containers;
using TorleVio.Framework.Support.Refection;

namespace TorleVio.Framework.LLBLGen
{
    /// <summary>
    /// The outer class has only static members. The nested enums at its end define the values the
    /// helpers pass between each other, such as DataAccessType and CloneMatchLevel.
    /// </summary>
    public class LLBLGenCommon
    {

        /// <summary>
        /// Delegates to the entity's own LoadDefaultValues. A null entity throws
        /// NullReferenceException.
        /// </summary>
        public static void SetDefaultValues(IDefaultValues myEntity)
        {
            myEntity.LoadDefaultValues();
        }

        /// <summary>
        /// Builds an empty typed adapter collection through the entity type's factory. The adapter
        /// then fills that same instance with the entities matching the bucket, sorted by the given
        /// sorter and with the prefetch path applied, and the instance is returned.
        /// </summary>
        public static EntityCollectionBase2<TEntity> FetchEntityCollection<TEntity>(IDataAccessAdapter adapter, IRelationPredicateBucket myBucket, PrefetchPath2 myPaths, ISortExpression sorter) where TEntity : EntityBase2
        {
            EntityCollectionBase2<TEntity> myCollection = CreateEntityCollection2<TEntity>();

            // The collection is filled in place, so the value returned is the object created just
            // above. 0 is passed as the item limit.
            adapter.FetchEntityCollection(myCollection, myBucket, 0, sorter, (IPrefetchPath2)myPaths);

            return myCollection;
        }

        /// <summary>
        /// Returns the single entity matching the predicate, or null when none match. It throws
        /// when several match, so the predicate must identify at most one entity.
        /// </summary>
        public static IEntityCore FindEntityInCollection(IEntityCollectionCore collectionToSearch, IPredicate match)
        {
            if (collectionToSearch.Count == 0) return null;

            // get an array of indexes 
            IList<int> indexArray = collectionToSearch.FindMatches(match);

            // if the list has more than 1, then there was a problem
            if (indexArray.Count > 1) throw new Exception("Found more than one Entity match in Collection!");

            // if the list has none, then no matches - return nothing
            if (indexArray.Count == 0) return null;

            return collectionToSearch[indexArray[0]];

        }

        /// <summary>
        /// Creates a throwaway instance of TEntity only to read its SortOrder field object. Nothing
        /// is fetched and the instance is discarded.
        /// </summary>
        public static IEntityFieldCore GetISortableField<TEntity>() where TEntity : IEntityCore, ISortable
        {
            return CreateEntity<TEntity>().SortOrder;
        }

        /// <summary>
        /// The view and unit-of-work overloads throw ArgumentOutOfRangeException for anything of
        /// neither style. The collection and entity overloads below instead fall back to Adapter
        /// for anything that is not self-servicing.
        /// </summary>
        public static DataAccessType GetDataAccessType(IEntityViewContainer myView)
        {
            if (myView.EntityView is IEntityView)
            {
                return DataAccessType.SelfServicing;
            }
            else if (myView.EntityView is IEntityView2)
            {
                return DataAccessType.Adapter;
            }
            else
            {
                throw new ArgumentOutOfRangeException("myView", "Must be EntityView or EntityView2!");
            }
        }
        /// <summary>
        /// Checks the concrete unit-of-work type: UnitOfWork is self-servicing and UnitOfWork2 is
        /// adapter.
        /// </summary>
        public static DataAccessType GetDataAccessType(IUnitOfWorkContainer myUnitOfWork)
        {
            if (myUnitOfWork.UnitOfWork is UnitOfWork)
            {
                return DataAccessType.SelfServicing;
            }
            else if (myUnitOfWork.UnitOfWork is UnitOfWork2)
            {
                return DataAccessType.Adapter;
            }
            else
            {
                throw new ArgumentOutOfRangeException("myUnitOfWork", "Must be UnitOfWork or UnitOfWork2!");
            }
        }
        /// <summary>
        /// Any collection that is not an IEntityCollection is reported as Adapter, including a
        /// collection of an unrelated kind.
        /// </summary>
        public static DataAccessType GetDataAccessType<TEntity>(CollectionCore<TEntity> myCollection) where TEntity : class, IEntityCore
        {
            if (myCollection is IEntityCollection) return DataAccessType.SelfServicing; else return DataAccessType.Adapter;
        }
        public static DataAccessType GetDataAccessType(IEntityCollectionCore myCollection)
        {
            if (myCollection is IEntityCollection) return DataAccessType.SelfServicing; else return DataAccessType.Adapter;
        }
        /// <summary>
        /// Instantiates the type through CreateEntity. A type that cannot be created throws
        /// ArgumentException from there instead of returning a value.
        /// </summary>
        public static DataAccessType GetDataAccessType(Type TEntity)
        {
            IEntityCore myEntity = CreateEntity(TEntity);
            return GetDataAccessType<IEntityCore>(myEntity);
        }
        /// <summary>
        /// Builds an instance only to test its style, then discards it.
        /// </summary>
        public static DataAccessType GetDataAccessType<TEntity>() where TEntity : IEntityCore
        {
            IEntityCore myEntity = CreateEntity<TEntity>();
            if (myEntity is IEntity) return DataAccessType.SelfServicing; else return DataAccessType.Adapter;
        }
        /// <summary>
        /// Tests the runtime object, not TEntity, so a call as
        /// GetDataAccessType&lt;IEntityCore&gt;(entity) still sees the concrete style. Anything
        /// that is not IEntity counts as Adapter, null included.
        /// </summary>
        public static DataAccessType GetDataAccessType<TEntity>(TEntity myEntity) where TEntity : IEntityCore
        {
            if (myEntity is IEntity) return DataAccessType.SelfServicing; else return DataAccessType.Adapter;
        }

        /// <summary>
        /// Tests whether every bit of Test is set in Total. For Total 3 and Test 2, 3 &amp; 2 = 2,
        /// so the result is true; for Test 4, 3 &amp; 4 = 0, so it is false. A Test of 0 is always
        /// true.
        /// </summary>
        public static bool BinaryEquals(int Total, int Test)
        {
            return (Total & Test) == Test;
        }

        /// <summary>
        /// Copies the self-servicing view's entities into a new collection made by the entity
        /// type's factory. The entities are the same instances.
        /// </summary>
        public static EntityCollectionBase<TType> GetEntityCollection<TType>(EntityView<TType> argEntityView) where TType : EntityBase
        {
            EntityCollectionBase<TType> myCollection = CreateEntityCollection<TType>();

            myCollection.AddRange(argEntityView);

            return myCollection;
        }

        /// <summary>
        /// Reaches the collection's DefaultView through whichever collection interface its style
        /// exposes, then wraps that view in a container typed on IEntityCore.
        /// </summary>
        public static IEntityViewContainer CreateIEntityViewContainer(IEntityCollectionCore myCollectionToView)
        {

            if (GetDataAccessType(myCollectionToView) == DataAccessType.SelfServicing)
            {
                return new EntityViewContainer<IEntityCore>(((IEntityCollection)myCollectionToView).DefaultView);
            }
            else
            {
                return new EntityViewContainer<IEntityCore>(((IEntityCollection2)myCollectionToView).DefaultView);
            }

        }

        /// <summary>
        /// The collection follows the entity's runtime type, so a subtype entity gets its own
        /// subtype's collection.
        /// </summary>
        public static IEntityCollectionCore CreateEntityCollectionCore(IEntityCore myEntity)
        {
            if (myEntity == null) throw new ArgumentNullException("myEntity", "Can't Create EntityCollection for a Null Entity without a Strong type!");
            return CreateEntityCollectionCore(myEntity.GetType());
        }

        /// <summary>
        /// Makes a shallow copy into a new list, so the entities are the same instances. An element
        /// that is not IEntityCore throws InvalidCastException at the foreach cast.
        /// </summary>
        public static IList<IEntityCore> CopyListOfEntityCore(IList myOriginalList)
        {
            List<IEntityCore> newList = new List<IEntityCore>();
            foreach (IEntityCore i in myOriginalList)
            {
                newList.Add(i);
            }
            return newList;
        }

        public static CollectionCore<TEntity> CreateEntityCollectionCore<TEntity>() where TEntity : class, IEntityCore
        {
            // The cast requires the factory collection for TEntity to derive from
            // CollectionCore<TEntity>; otherwise InvalidCastException is thrown.
            return (CollectionCore<TEntity>)CreateEntityCollectionCore(typeof(TEntity));
        }

        /// <summary>
        /// Creates the empty typed collection first, then adds the given entities through
        /// CollectionHelper.
        /// </summary>
        public static CollectionCore<TEntity> CreateEntityCollectionCore<TEntity>(IList<TEntity> argEntitiesToAdd) where TEntity : class, IEntityCore
        {
            CollectionCore<TEntity> coll = CreateEntityCollectionCore<TEntity>();
            CollectionHelper.Add<TEntity>(coll, argEntitiesToAdd);

            return coll;
        }

        /// <summary>
        /// Creates a throwaway entity of the type only so its factory can produce the matching
        /// collection. GetDataAccessType yields only the two handled values, so the default branch
        /// is not reached.
        /// </summary>
        public static IEntityCollectionCore CreateEntityCollectionCore(Type EntityType)
        {
            IEntityCore tempEntity = CreateEntity(EntityType);
            switch (GetDataAccessType<IEntityCore>(tempEntity))
            {
                case DataAccessType.SelfServicing:
                    {
                        EntityBase tEntity = (EntityBase)tempEntity;
                        return CreateEntityCollection(tEntity);
                    }
                case DataAccessType.Adapter:
                    {
                        EntityBase2 tEntity = (EntityBase2)tempEntity;
                        return CreateEntityCollection2(tEntity);
                    }
                default:
                    return null;
            }
        }

        public static IEntityCollectionCore CreateEntityCollectionCore(IEntityCollectionCore myCollection)
        {
            return CreateEntityCollectionCore(myCollection, false);
        }

        /// <summary>
        /// The new collection comes from the source collection's EntityFactoryToUse, so it has the
        /// same entity type and style. It stays empty unless AddEntitiesToNewCollection is true, in
        /// which case the source's own instances are added.
        /// </summary>
        public static IEntityCollectionCore CreateEntityCollectionCore(IEntityCollectionCore myCollection, bool AddEntitiesToNewCollection)
        {
            IEntityCollectionCore newCollection = null;
            if (GetDataAccessType(myCollection) == DataAccessType.SelfServicing)
            {
                newCollection = ((IEntityCollection)myCollection).EntityFactoryToUse.CreateEntityCollection();
            }
            else
            {
                newCollection = ((IEntityCollection2)myCollection).EntityFactoryToUse.CreateEntityCollection();
            }

            if (AddEntitiesToNewCollection)
            {
                CollectionHelper.Add(newCollection, myCollection);
            }

            return newCollection;
        }

        /// <summary>
        /// Returns a new collection built from a fresh view over the source, holding the same
        /// entity instances. Removing items from the source while looping over the result does not
        /// disturb the loop, which RemoveAllChildren, CascadeDeleteInMemory and the collection
        /// delete helpers rely on.
        /// </summary>
        public static IEntityCollectionCore GetEntityCollectionCoreDisconnected(IEntityCollectionCore myCollection)
        {
            if (GetDataAccessType(myCollection) == DataAccessType.SelfServicing)
            {
                return ((IEntityCollection)myCollection).CreateView().ToEntityCollection();
            }
            else
            {
                return ((IEntityCollection2)myCollection).CreateView().ToEntityCollection();
            }
        }

        /// <summary>
        /// Builds an instance of TEntity only to reach its factory, then casts the untyped factory
        /// collection to the generic self-servicing collection type.
        /// </summary>
        public static EntityCollectionBase<TEntity> CreateEntityCollection<TEntity>() where TEntity : EntityBase
        {
            TEntity myEntity = CreateEntity<TEntity>();
            return (EntityCollectionBase<TEntity>)myEntity.GetEntityFactory().CreateEntityCollection();
        }

        /// <summary>
        /// Uses the given entity's factory, so the collection matches that entity's runtime type.
        /// </summary>
        public static IEntityCollection CreateEntityCollection(EntityBase myEntity)
        {
            return myEntity.GetEntityFactory().CreateEntityCollection();
        }

        /// <summary>
        /// Adapter twin of CreateEntityCollection&lt;TEntity&gt;. It also builds a throwaway
        /// TEntity only to reach its factory.
        /// </summary>
        public static EntityCollectionBase2<TEntity> CreateEntityCollection2<TEntity>() where TEntity : EntityBase2
        {
            TEntity myEntity = CreateEntity<TEntity>();
            return (EntityCollectionBase2<TEntity>)myEntity.GetEntityFactory().CreateEntityCollection();
        }

        public static IEntityCollection2 CreateEntityCollection2(EntityBase2 myEntity)
        {
            return myEntity.GetEntityFactory().CreateEntityCollection();
        }

        /// <summary>
        /// Only the static type TEntity is used and the argument's value is never read. A subtype
        /// instance passed as its base type therefore yields a new base-type entity.
        /// </summary>
        public static TEntity CreateEntity<TEntity>(TEntity myEntity) where TEntity : IEntityCore
        {
            return (TEntity)CreateEntity(typeof(TEntity));
        }

        /// <summary>
        /// Builds the full name from the known type's namespace plus entityName, resolves it in the
        /// same assembly and runs its parameterless constructor. For example, namespace
        /// Data.EntityClasses and name XEntity give Data.EntityClasses.XEntity. An unknown name
        /// leaves the type null, and Activator then throws.
        /// </summary>
        public static IEntityCore CreateEntity(Type existingDalEntityType, string entityName)
        {
            string existingDalEntityNamespace = existingDalEntityType.Namespace;
            string newFullEntityName = string.Format("{0}.{1}", existingDalEntityNamespace, entityName);
            Type newDalEntityType = existingDalEntityType.Assembly.GetType(newFullEntityName);
            return (IEntity2)Activator.CreateInstance(newDalEntityType);
        }

        /// <summary>
        /// Anything that is not IEntity2 is treated as self-servicing. Null, or an object of
        /// neither style, makes the as-cast yield null, and the call then throws
        /// NullReferenceException.
        /// </summary>
        public static IEntityFactoryCore CreateEntityFactory(IEntityCore entity)
        {
            if (entity is IEntity2) return (entity as IEntity2).GetEntityFactory(); else return (entity as IEntity).GetEntityFactory();
        }

        /// <summary>
        /// Maps the entity namespace to the generated helper namespace by replacing EntityClasses
        /// with HelperClasses. It then finds InheritanceInfoProviderSingleton there and calls its
        /// shared GetInstance through ReflectionHelper with no arguments.
        /// </summary>
        public static IInheritanceInfoProvider GetInheritanceInfoProvider(Type entityTypeFromDAL)
        {
            string entityNamespace = entityTypeFromDAL.Namespace;
            entityNamespace = entityNamespace.Replace("EntityClasses", "HelperClasses");
            string infoProviderTypeName = "InheritanceInfoProviderSingleton";
            Type providerType = entityTypeFromDAL.Assembly.GetType(string.Format("{0}.{1}", entityNamespace, infoProviderTypeName));
            return (IInheritanceInfoProvider)ReflectionHelper.GetSharedMethodValue(providerType, "GetInstance", null);
        }

        /// <summary>
        /// Created an Entity that is related to the passes Entity Collection.
        /// </summary>
        public static IEntityCore CreateEntity(IEntityCollectionCore myCollection)
        {
            // Uses the collection's own EntityFactoryToUse, so the new entity matches whatever
            // entity type the collection was built for. The entity is only created, not added to
            // the collection.
            if (GetDataAccessType(myCollection) == DataAccessType.SelfServicing)
            {
                return ((IEntityCollection)myCollection).EntityFactoryToUse.Create();
            }
            else
            {
                return ((IEntityCollection2)myCollection).EntityFactoryToUse.Create();
            }
        }

        public static TEntity CreateEntity<TEntity>() where TEntity : IEntityCore
        {
            // Casts the factory-made entity back to TEntity; see CreateEntity(Type) for the
            // two-step creation.
            return (TEntity)CreateEntity(typeof(TEntity));
        }

        /// <summary>
        /// Creation takes two steps. Activator builds a bare instance only to reach its factory,
        /// and the factory's Create makes the entity that is returned, so any setup the factory
        /// does applies to the result. A type with no public parameterless constructor, or one not
        /// assignable to IEntityCore, is rethrown as ArgumentException with the original exception
        /// as inner.
        /// </summary>
        public static IEntityCore CreateEntity(Type TEntity)
        {
            IEntityCore tempEntity = null;
            try
            {
                tempEntity = (IEntityCore)System.Activator.CreateInstance(TEntity);
            }
            catch (Exception ex)
            {
                throw new ArgumentException("Cannot create Entity of Type: " + TEntity.Name, ex);
            }

            IEntityCore returnEntity = GetEntityFactoryCore(tempEntity).Create();

            tempEntity = null;
            return returnEntity;
        }

        /// <summary>
        /// A null list gives an empty collection instead of an exception. Entities are added in
        /// list order.
        /// </summary>
        public static EntityCollectionBase<TEntity> CreateEntityCollection<TEntity>(List<TEntity> Entities) where TEntity : EntityBase
        {
            EntityCollectionBase<TEntity> collection = CreateEntityCollection<TEntity>();
            if (Entities != null)
            {
                foreach (TEntity o in Entities)
                {
                    collection.Add(o);
                }
            }
            return collection;
        }

        /// <summary>
        /// Ascending by the entity's SortOrder field unless a direction is given.
        /// </summary>
        public static EntityView<TEntity> CreateSortedEntityView<TEntity>(EntityCollectionBase<TEntity> EntityCollection) where TEntity : EntityBase, ISortable
        {
            return CreateSortedEntityView<TEntity>(EntityCollection, SortOperator.Ascending);
        }

        /// <summary>
        /// Builds the sorted container and casts its view back to the self-servicing view type.
        /// </summary>
        public static EntityView<TEntity> CreateSortedEntityView<TEntity>(EntityCollectionBase<TEntity> EntityCollection, SortOperator SortDirection) where TEntity : EntityBase, ISortable
        {
            return (EntityView<TEntity>)CreateSortedEntityViewContainer<TEntity>(EntityCollection, SortDirection).EntityView;
        }

        public static EntityView2<TEntity> CreateSortedEntityView<TEntity>(EntityCollectionBase2<TEntity> EntityCollection) where TEntity : EntityBase2, ISortable
        {
            return CreateSortedEntityView<TEntity>(EntityCollection, SortOperator.Ascending);
        }

        /// <summary>
        /// Adapter twin: builds the sorted container and casts its view back to EntityView2.
        /// </summary>
        public static EntityView2<TEntity> CreateSortedEntityView<TEntity>(EntityCollectionBase2<TEntity> EntityCollection, SortOperator SortDirection) where TEntity : EntityBase2, ISortable
        {
            return (EntityView2<TEntity>)CreateSortedEntityViewContainer<TEntity>(EntityCollection, SortDirection).EntityView;
        }

        public static IEntityViewContainer CreateSortedEntityViewContainer<TEntity>(CollectionCore<TEntity> EntityCollection) where TEntity : class, IEntityCore, ISortable
        {
            return CreateSortedEntityViewContainer<TEntity>(EntityCollection, SortOperator.Ascending);
        }

        /// <summary>
        /// The throwaway entity supplies the SortOrder field that ISortable guarantees. The
        /// container wraps the collection, so sorting applies to a view over it and does not
        /// reorder the collection itself.
        /// </summary>
        public static IEntityViewContainer CreateSortedEntityViewContainer<TEntity>(CollectionCore<TEntity> EntityCollection, SortOperator SortDirection) where TEntity : class, IEntityCore, ISortable
        {
            TEntity o = CreateEntity<TEntity>();
            IEntityViewContainer view = new EntityViewContainer<TEntity>(EntityCollection);
            SortClause sortClause;
            if (GetEntityClassType<TEntity>(o) == DataAccessType.SelfServicing)
            {
                // A self-servicing field builds a SortClause from IEntityField alone. An adapter
                // field needs the three-argument form, here with a null persistence info.
                sortClause = new SortClause((IEntityField)o.SortOrder, SortDirection);
            }
            else
            {
                sortClause = new SortClause((IEntityField2)o.SortOrder, (IFieldPersistenceInfo)null, SortDirection);
            }
            SortExpression sorter = new SortExpression(sortClause);
            view.Sorter = sorter;
            // Clearing the filter and choosing ReapplyFilterAndSorter keeps the view sorted by
            // SortOrder after entities are added to or changed in the underlying collection.
            view.Filter = null;
            view.DataChangeAction = PostCollectionChangeAction.ReapplyFilterAndSorter;

            return view;
        }

        /// <summary>
        /// Reads Fields.State through whichever entity interface the entity's style exposes.
        /// </summary>
        public static EntityState GetEntityState(IEntityCore myEntity)
        {
            switch (GetDataAccessType<IEntityCore>(myEntity))
            {
                case DataAccessType.SelfServicing:
                    return ((IEntity)myEntity).Fields.State;
                case DataAccessType.Adapter:
                    return ((IEntity2)myEntity).Fields.State;
                default:
                    throw new ArgumentOutOfRangeException("Could not detect Data Access Mode for Entity!");
            }
        }

        public static IList<EntityProperty> GetCalculatedFields(IEntityCollectionCore myCollection)
        {
            return GetCalculatedFields(myCollection, true);
        }

        /// <summary>
        /// Reads the calculated fields from a throwaway entity made by the collection's factory, so
        /// an empty collection still works.
        /// </summary>
        public static IList<EntityProperty> GetCalculatedFields(IEntityCollectionCore myCollection, bool RequireICalculatedFields)
        {
            IEntityCore myEntity = CreateEntity(myCollection);
            return GetCalculatedFields(myEntity, RequireICalculatedFields);
        }

        public static IList<EntityProperty> GetCalculatedFields(IEntityCore myEntity)
        {
            return GetCalculatedFields(myEntity, true);
        }

        /// <summary>
        /// With RequireICalculatedFields false, an entity that does not implement ICalculatedFields
        /// yields a new empty list instead of throwing. A null CalculatedFields list from the
        /// container throws in either case.
        /// </summary>
        public static IList<EntityProperty> GetCalculatedFields(IEntityCore myEntity, bool RequireICalculatedFields)
        {
            if (!(myEntity is ICalculatedFields))
            {
                if (RequireICalculatedFields) throw new ArgumentException("Cannot call this method!  Passed Entity does not implement ICalculatedFields!");
                return new List<EntityProperty>();
            }
            ICalculatedFields concreteEntity = (ICalculatedFields)myEntity;

            IList<EntityProperty> CalculatedFields = concreteEntity.GetCalculatedFieldsContainer().CalculatedFields;

            if (CalculatedFields == null)
            {
                throw new Exception("ICalculatedFields.CalculatedFields returned null! Did you forget to assign that Entity's shared IList(Of EntityField) = CreateCalculatedFields() in the Get property?");
            }

            return CalculatedFields;
        }

        /// <summary>
        /// Instantiates the entity's helper Fields class and reads every readable IEntityFieldCore
        /// member through ReflectionHelper. It keeps only those whose names are not among the
        /// entity's own fields, so what remains are the extra fields declared on the helper class.
        /// An empty result throws.
        /// </summary>
        public static IList<IEntityFieldCore> CreateCalculatedFields(IEntityCore myEntity)
        {
            Type Fields = GetHelperFieldsType(myEntity);
            object emptyFields = Activator.CreateInstance(Fields);
            Dictionary<string, IEntityFieldCore> emptyFieldsDictionary = ReflectionHelper.GetAllReadableValues<IEntityFieldCore>(emptyFields);
            List<IEntityFieldCore> myNewList = new List<IEntityFieldCore>();
            foreach (IEntityFieldCore f in emptyFieldsDictionary.Values)
            {
                // Only names decide, so a helper field that shares a name with any entity field is
                // dropped, whatever its type or containing object.
                if (!ContainsEntityField(f, GetEntityFields(myEntity))) myNewList.Add(f);
            }

            if (myNewList.Count == 0)
            {
                throw new Exception(myEntity.GetType().Name + "'s ICalculatedFields.CalculatedFields list is empty!  Did you forget to call:  LLBLGenCommon.HelperClasses.AutomaticallyCreateCalculatedFields() in the Shared Constructor of this Entity's HelperFields class?  Or do you not have any calculated fields?");
            }

            return myNewList;
        }

        /// <summary>
        /// Compares by Name only, ignoring containing object and data type. The first equal name
        /// returns true, and an empty list returns false.
        /// </summary>
        internal static bool ContainsEntityField(IEntityFieldCore myField, IList<IEntityFieldCore> myFields)
        {

            foreach (IEntityFieldCore currentField in myFields)
            {
                if (myField.Name == currentField.Name)
                {
                    return true;
                }
            }

            return false;
        }

        public static IEntityCore GetEntityInGraph(IEntityCore myEntityToFind, IEntityCore myEntityGraphToSearch)
        {
            // Uses AnyMatch; GetEntityInCollection explains the order in which the three match
            // kinds override each other.
            return GetEntityInGraph(myEntityToFind, myEntityGraphToSearch, CloneMatchLevel.AnyMatch);
        }

        /// <summary>
        /// Flattens the graph reachable from the search root into a list, then looks for the entity
        /// there at the chosen match level. An entity not reachable from the root gives null.
        /// </summary>
        public static IEntityCore GetEntityInGraph(IEntityCore myEntityToFind, IEntityCore myEntityGraphToSearch, CloneMatchLevel myCloneMatchLevel)
        {
            IList<IEntityCore> myEntityList = GetEntitiesInGraph(myEntityGraphToSearch);
            return GetEntityInCollection((IList)myEntityList, myEntityToFind, myCloneMatchLevel);
        }

        public static Exception CommitTransaction(IDataAccessAdapter myAdapter)
        {
            // Throws by default, so callers who want the exception returned instead must pass
            // false.
            return CommitTransaction(myAdapter, true);
        }

        /// <summary>
        /// Commit runs first. Any exception triggers Rollback, and the connection is closed in
        /// finally whether or not the commit succeeded. The caught exception is then rethrown or
        /// returned according to the flag, and a successful commit returns null. If Rollback itself
        /// throws, that exception propagates after the connection is closed.
        /// </summary>
        public static Exception CommitTransaction(IDataAccessAdapter myAdapter, bool ThrowExceptionInsteadOfReturnException)
        {
            Exception returnException = null;
            try
            {
                myAdapter.Commit();
            }
            catch (Exception ex)
            {

                myAdapter.Rollback();
                returnException = ex;
            }
            finally
            {
                myAdapter.CloseConnection();
            }
            if (returnException != null)
            {
                if (ThrowExceptionInsteadOfReturnException) throw returnException;
                return returnException;
            }
            else
            {
                return null;
            }
        }


        public static Exception CommitTransaction(ITransaction myTransaction)
        {
            return CommitTransaction(myTransaction, true);
        }

        /// <summary>
        /// Same shape as the adapter version, but the transaction is disposed in finally on every
        /// path instead of a connection being closed.
        /// </summary>
        public static Exception CommitTransaction(ITransaction myTransaction, bool ThrowExceptionInsteadOfReturnException)
        {
            Exception returnException = null;
            try
            {
                myTransaction.Commit();
            }
            catch (Exception ex)
            {

                myTransaction.Rollback();
                returnException = ex;
            }
            finally
            {
                myTransaction.Dispose();
            }
            if (returnException != null)
            {
                if (ThrowExceptionInsteadOfReturnException) throw returnException;
                return returnException;
            }
            else
            {
                return null;
            }
        }

        public static Dictionary<IEntityRelation, IEntityCore> GetParentEntities(IEntityCore myEntity)
        {
            return GetParentEntities(myEntity, false, false);
        }
        public static Dictionary<IEntityRelation, IEntityCore> GetParentEntities(IEntityCore myEntity, bool RequirePrefetch)
        {
            return GetParentEntities(myEntity, RequirePrefetch, false);
        }
        /// <summary>
        /// ForceIncludeParentSiblings changes the classification. With it false, many-to-many
        /// relations count as siblings and are skipped. With it true, a many-to-many relation whose
        /// start entity is not on the PK side counts as a parent and is included. Every parent
        /// relation becomes a key even when its related entity is null, so callers must test the
        /// value.
        /// </summary>
        public static Dictionary<IEntityRelation, IEntityCore> GetParentEntities(IEntityCore myEntity, bool RequirePrefetch, bool ForceIncludeParentSiblings)
        {
            Dictionary<IEntityRelation, IEntityCore> entities = new Dictionary<IEntityRelation, IEntityCore>();
            // A null entity yields an empty dictionary rather than an exception.
            if (myEntity == null) return entities;

            List<IEntityRelation> entRelations = myEntity.GetAllRelations();

            bool onlyIncludeTrueParents = !ForceIncludeParentSiblings;
            foreach (IEntityRelation r in entRelations)
            {
                SimpleRelationType relationType = GetSimpleRelationType(r, onlyIncludeTrueParents);
                if (relationType == SimpleRelationType.MyParent)
                {
                    IEntityCore e = GetRelatedEntity(myEntity, r, RequirePrefetch);
                    entities.Add(r, e);
                }
            }
            return entities;
        }

        /// <summary>
        /// Finds, once per entity type, the relation whose FK-side inheritance info names the super
        /// type AuditCore, and caches that relation's mapped field name. It then reads the
        /// collection behind that member, creates an entity with the collection's factory, adds it
        /// and returns it, so the new entity is already attached to myEntity.
        /// </summary>
        public static IEntityCore CreateAuditCoreEntity(IEntityCore myEntity)
        {
            string myFieldName = null;
            // The static cache is locked, so concurrent first calls for the same type look it up
            // and fill it one at a time.
            lock (myAuditCoreEntityTypes)
            {
                // A type with no such relation is never added to the cache, so the relation search
                // runs again on every call for that type.
                if (!myAuditCoreEntityTypes.ContainsKey(myEntity.GetType()))
                {
                    foreach (IEntityRelation r in myEntity.GetAllRelations())
                    {
                        if (r.InheritanceInfoFkSideEntity.SuperTypeEntityName == "AuditCore")
                        {
                            myFieldName = r.MappedFieldName;
                            myAuditCoreEntityTypes.Add(myEntity.GetType(), myFieldName);
                        }
                    }
                }
                else
                {
                    myFieldName = myAuditCoreEntityTypes[myEntity.GetType()];
                }
            }

            IEntityCore newEnt = null;
            // Both branches create through the collection's factory and add the result. They
            // differ only in which collection interface they cast to.
            if (GetDataAccessType<IEntityCore>(myEntity) == DataAccessType.SelfServicing)
            {
                IEntityCollection myColl = (IEntityCollection)ReflectionHelper.GetPropertyValue(myEntity, myFieldName);
                newEnt = myColl.EntityFactoryToUse.Create();
                myColl.Add((IEntity)newEnt);
            }
            else
            {
                IEntityCollection2 myColl = (IEntityCollection2)ReflectionHelper.GetPropertyValue(myEntity, myFieldName);
                newEnt = myColl.EntityFactoryToUse.Create();
                myColl.Add((IEntity2)newEnt);
            }
            return newEnt;
        }

        public static Dictionary<IEntityRelation, IEntityCollectionCore> GetChildEntities(IEntityCore myEntity)
        {
            return GetChildEntities(myEntity, false);
        }
        public static Dictionary<IEntityRelation, IEntityCollectionCore> GetChildEntities(IEntityCore myEntity, bool RequirePrefetch)
        {
            return GetChildEntities(myEntity, RequirePrefetch, false);
        }
        public static Dictionary<IEntityRelation, IEntityCollectionCore> GetChildEntities(IEntityCore myEntity, bool RequirePrefetch, bool DisconnectCollectionFromEntity)
        {
            return GetChildEntities(myEntity, RequirePrefetch, DisconnectCollectionFromEntity, false);
        }
        /// <summary>
        /// Relations are classified with siblings kept separate, and parent relations never appear.
        /// A child relation maps to the related collection. A sibling relation is included only
        /// with ForceIncludeChildSiblings, and its single related entity is wrapped in a new
        /// collection of its own type. A relation whose related object is null maps to null.
        /// </summary>
        public static Dictionary<IEntityRelation, IEntityCollectionCore> GetChildEntities(IEntityCore myEntity, bool RequirePrefetch, bool DisconnectCollectionFromEntity, bool ForceIncludeChildSiblings)
        {
            Dictionary<IEntityRelation, IEntityCollectionCore> entities = new Dictionary<IEntityRelation, IEntityCollectionCore>();
            if (myEntity == null) return entities;

            List<IEntityRelation> entRelations = myEntity.GetAllRelations();

            foreach (IEntityRelation r in entRelations)
            {
                SimpleRelationType relationType = GetSimpleRelationType(r, true);
                IEntityCollectionCore e = null;
                switch (relationType)
                {
                    case SimpleRelationType.MyChild:
                        e = GetRelatedEntityCollection(myEntity, r, RequirePrefetch);
                        // The disconnected copy holds the same entities. Callers can then remove
                        // entities from the entity's real collection while iterating the
                        // dictionary value.
                        if (DisconnectCollectionFromEntity && e != null) e = GetEntityCollectionCoreDisconnected(e);
                        entities.Add(r, e);
                        break;
                    case SimpleRelationType.MySibling:
                        if (ForceIncludeChildSiblings)
                        {
                            IEntityCore e2 = GetRelatedEntity(myEntity, r, RequirePrefetch);
                            if (e2 != null)
                            {
                                // The wrapper collection is built from the related entity's
                                // runtime type, so siblings of different subtypes get collections
                                // of different types.
                                e = CreateEntityCollectionCore(e2);
                                CollectionHelper.Add(e, e2);
                            }
                            entities.Add(r, e);
                        }
                        break;
                }
            }
            return entities;
        }

        public static Dictionary<IEntityRelation, IEntityCore> GetSiblingEntities(IEntityCore myEntity)
        {
            return GetSiblingEntities(myEntity, false);
        }
        public static Dictionary<IEntityRelation, IEntityCore> GetSiblingEntities(IEntityCore myEntity, bool RequirePrefetch)
        {
            return GetSiblingEntities(myEntity, RequirePrefetch, default(RelationDirection));
        }
        /// <summary>
        /// SiblingFilter 0, which is default(RelationDirection) and not a named member, means no
        /// filter. MyParent or MyChild keeps only the many-to-many relations that would be classed
        /// that way if siblings were not kept separate.
        /// </summary>
        public static Dictionary<IEntityRelation, IEntityCore> GetSiblingEntities(IEntityCore myEntity, bool RequirePrefetch, RelationDirection SiblingFilter)
        {
            Dictionary<IEntityRelation, IEntityCore> entities = new Dictionary<IEntityRelation, IEntityCore>();
            if (myEntity == null) return entities;

            List<IEntityRelation> entRelations = myEntity.GetAllRelations();

            foreach (IEntityRelation r in entRelations)
            {
                SimpleRelationType relationType = GetSimpleRelationType(r, true);
                if (relationType == SimpleRelationType.MySibling)
                {
                    // With siblings not kept separate, a many-to-many relation is MyChild (2) when
                    // the start entity is on the PK side and MyParent (1) otherwise. Those numbers
                    // equal RelationDirection's, so the cast maps them directly.
                    RelationDirection thisRelationType = (RelationDirection)GetSimpleRelationType(r, false);
                    if (SiblingFilter == 0 || SiblingFilter == thisRelationType)
                    {
                        IEntityCore e = GetRelatedEntity(myEntity, r, RequirePrefetch);
                        entities.Add(r, e);
                    }
                }
            }
            return entities;
        }

        /// <summary>
        /// Looks for a class named Transaction in the helper namespace next to the entity
        /// namespace. For an entity in Data.EntityClasses it loads Data.HelperClasses.Transaction
        /// from the same assembly. The class is constructed with the isolation level and then the
        /// name, and constructor failures are wrapped with the original as inner exception.
        /// </summary>
        public static TransactionBase CreateTransaction(Type anyEntityTypeInAssembly, System.Data.IsolationLevel transactionIsolationLevel, string TransactionName)
        {

            Type transactionType = null;
            TransactionBase returnValue = null;
            string EntityClassesFolder = "EntityClasses";
            transactionType = anyEntityTypeInAssembly.Assembly.GetType(anyEntityTypeInAssembly.Namespace.Replace(EntityClassesFolder, "HelperClasses") + ".Transaction");
            if (transactionType == null)
            {
                throw new Exception("Cannot find Transaction class in the same project as " + anyEntityTypeInAssembly.Name);
            }
            try
            {
                object[] args = { transactionIsolationLevel, TransactionName };
                returnValue = (TransactionBase)System.Activator.CreateInstance(transactionType, args);
            }
            catch (Exception ex)
            {
                throw new Exception("Could not create Transaction object", ex);
            }

            return returnValue;
        }
        public static TransactionBase CreateTransaction(IEntity anyEntityInNamespace, System.Data.IsolationLevel transactionIsolationLevel, string TransactionName)
        {
            return CreateTransaction(anyEntityInNamespace.GetType(), transactionIsolationLevel, TransactionName);
        }

        /// <summary>
        /// Returns the names in the order the fields are given.
        /// </summary>
        public static List<string> GetEntityFieldNames(List<IEntityFieldCore> myFields)
        {
            List<string> myNewList = new List<string>();
            foreach (IEntityFieldCore f in myFields)
            {
                myNewList.Add(f.Name);
            }
            return myNewList;
        }
        public static List<string> GetEntityFieldNames(IEntityCore myEntity)
        {
            List<string> myNewList = new List<string>();
            foreach (IEntityFieldCore f in myEntity.Fields)
            {
                myNewList.Add(f.Name);
            }
            return myNewList;
        }

        /// <summary>
        /// Instantiates the root type only to read its relations.
        /// </summary>
        public static IEntityRelation FindRelation(Type RootEntityType, IFieldInfo myRootEntityForeignKey, IFieldInfo myRelatedEntityPrimaryKey)
        {
            IEntityCore RootEntity = CreateEntity(RootEntityType);
            return FindRelation(RootEntity, myRootEntityForeignKey, myRelatedEntityPrimaryKey);
        }
        public static IEntityRelation FindRelation(IEntityCore RootEntity, IFieldInfo myRootEntityForeignKey, IFieldInfo myRelatedEntityPrimaryKey)
        {
            // Note: not using a LinQ statement here for older .NET compatibility
            foreach (IEntityRelation r in RootEntity.GetAllRelations())
            {
                // Compares only the first FK field name and the first PK field name of each
                // relation, so a composite key is matched on its first field alone. The first
                // matching relation wins, and none gives null.
                if (r.GetFKEntityFieldCore(0).Name == myRootEntityForeignKey.Name && r.GetPKEntityFieldCore(0).Name == myRelatedEntityPrimaryKey.Name)
                {
                    return r;
                }
            }
            return null;
        }
        /// <summary>
        /// Classifies with siblings kept separate, so asking for MyParent or MyChild never returns
        /// a many-to-many relation.
        /// </summary>
        public static List<IEntityRelation> FilterRelationsByType(List<IEntityRelation> myRelations, SimpleRelationType myRelationType)
        {
            List<IEntityRelation> myNewRelations = new List<IEntityRelation>();
            foreach (IEntityRelation r in myRelations)
            {
                if (myRelationType == GetSimpleRelationType(r)) myNewRelations.Add(r);
            }
            return myNewRelations;
        }
        public static SimpleRelationType GetSimpleRelationType(IEntityRelation myRelation)
        {
            return GetSimpleRelationType(myRelation, true);
        }
        /// <summary>
        /// Many-to-one is always a parent and one-to-many always a child. Many-to-many is MySibling
        /// when IdentifySiblingsSeparately is true; otherwise StartEntityIsPkSide decides, and a
        /// start entity on the PK side gives MyChild. Any other relation type, such as one-to-one,
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        public static SimpleRelationType GetSimpleRelationType(IEntityRelation myRelation, bool IdentifySiblingsSeparately)
        {
            switch (myRelation.TypeOfRelation)
            {
                case RelationType.ManyToMany:
                    if (IdentifySiblingsSeparately)
                    {
                        return SimpleRelationType.MySibling;
                    }
                    else
                    {
                        if (myRelation.StartEntityIsPkSide)
                        {
                            return SimpleRelationType.MyChild;
                        }
                        else
                        {
                            return SimpleRelationType.MyParent;
                        }
                    }
                case RelationType.ManyToOne:
                    return SimpleRelationType.MyParent;
                case RelationType.OneToMany:
                    return SimpleRelationType.MyChild;
                default:
                    throw new ArgumentOutOfRangeException("Could not detect the Type of the Entity Relationship");
            }

        }


        /// <summary>
        /// Equality here is structural through RelationsMatch, not by reference, so a separately
        /// built but equivalent relation counts as contained.
        /// </summary>
        public static bool ContainsRelation(IEntityRelation myRelation, IList<IEntityRelation> myRelations)
        {
            foreach (IEntityRelation r in myRelations)
            {
                if (RelationsMatch(myRelation, r)) return true;
            }
            return false;
        }
        public static bool ContainsEquivalentRelation(IEntityRelation myRelation, List<IEntityRelation> myRelations)
        {
            IEntityRelation myMatchingRelation = GetEquivalentRelation(myRelation, myRelations);
            return myMatchingRelation != null;
        }

        public static IEntityRelation GetEquivalentRelation(IEntityRelation myRelation, IList<IEntityRelation> myRelations)
        {
            return GetEquivalentRelation(myRelation, (IEnumerable)myRelations);
        }
        /// <summary>
        /// Returns the first structurally equal relation in enumeration order, or null when there
        /// is none.
        /// </summary>
        public static IEntityRelation GetEquivalentRelation(IEntityRelation myRelation, IEnumerable myRelations)
        {
            foreach (IEntityRelation r in myRelations)
            {
                if (RelationsMatch(myRelation, r)) return r;
            }
            return null;
        }
        /// <summary>
        /// Returns the same relation as seen from its end entity. The passed entity must own either
        /// the PK or the FK field of the given relation, or ArgumentException is thrown. The end
        /// entity's relations are then scanned for one with the same PK and FK owners and the same
        /// field names, and a scan with no result throws.
        /// </summary>
        public static IEntityRelation GetRelationSwitchedPerspective(IEntityRelation myRootToRelated, IEntityCore RootOrRelatedEntity)
        {

            IEntityFieldCore pkField = GetPrimaryKeyField(myRootToRelated);
            string pkEntityName = pkField.ActualContainingObjectName;
            IEntityFieldCore fkField = GetForeignKeyField(myRootToRelated);
            string fkEntityName = fkField.ActualContainingObjectName;

            string RequestingTypeName = RootOrRelatedEntity.GetType().Name;
            if (RequestingTypeName != fkEntityName && RequestingTypeName != pkEntityName)
            {
                throw new ArgumentException("RelatedEntity is of the wrong Type! " + RequestingTypeName + " was passed.  Should be: " + pkEntityName + " or " + fkEntityName);
            }

            string RequestedTypeName = null;
            IEntityFieldCore RequestedPredicateField = null;

            // The end entity is the FK side when the start is the PK side, and the PK side
            // otherwise. For a relation from an order (FK side) to its customer (PK side), the end
            // is the customer. Passing the order creates a customer and returns the customer's
            // relation to its orders; passing a customer uses it directly.
            if (myRootToRelated.StartEntityIsPkSide)
            {
                RequestedTypeName = fkEntityName;
                RequestedPredicateField = fkField;
            }
            else
            {
                RequestedTypeName = pkEntityName;
                RequestedPredicateField = pkField;
            }

            IEntityCore Root = null;
            if (RequestingTypeName == RequestedTypeName)
            {
                Root = RootOrRelatedEntity;
            }
            else
            {
                // GetEntityType resolves the end entity's type from the field's containing object
                // name, within the passed entity's assembly and namespace.
                Type Parent = GetEntityType(RequestedPredicateField, RootOrRelatedEntity);
                Root = CreateEntity(Parent);
            }

            foreach (IEntityRelation r in Root.GetAllRelations())
            {
                IEntityFieldCore relationPkField = GetPrimaryKeyField(r);
                string relationPkEntityName = relationPkField.ActualContainingObjectName;
                IEntityFieldCore relationFkField = GetForeignKeyField(r);
                string relationFkEntityName = relationFkField.ActualContainingObjectName;
                if (relationPkEntityName == pkEntityName && relationFkEntityName == fkEntityName)
                {
                    if (relationPkField.Name == pkField.Name && relationFkField.Name == fkField.Name)
                    {
                        return r;
                    }
                }

            }

            throw new Exception("Could not find switched perspective relation!");
        }

        private static Type GetRelatedEntityType(IEntityRelation myRelation, bool GetPKSide, Type AnyEntityInAssembly)
        {
            IFieldInfo myEntityField = null;


            // Only the first field on the chosen side names the entity type.
            if (GetPKSide)
            {
                myEntityField = myRelation.GetAllPKEntityFieldCoreObjects()[0];
            }
            else
            {
                myEntityField = myRelation.GetAllFKEntityFieldCoreObjects()[0];
            }

            return GetEntityType(myEntityField, AnyEntityInAssembly);

        }
        public static Type GetRelationStartEntityType(IEntityRelation myRelation, Type AnyEntityInAssembly)
        {
            // The start entity is on the PK side exactly when StartEntityIsPkSide is true.
            bool GetPKSide = myRelation.StartEntityIsPkSide;
            return GetRelatedEntityType(myRelation, GetPKSide, AnyEntityInAssembly);
        }
        public static Type GetRelationEndEntityType(IEntityRelation myRelation, Type AnyEntityInAssembly)
        {
            // The end side is the opposite of the start side.
            bool GetPKSide = !myRelation.StartEntityIsPkSide;
            return GetRelatedEntityType(myRelation, GetPKSide, AnyEntityInAssembly);
        }
        /// <summary>
        /// Creates the end entity with Activator directly, without the factory round trip that
        /// CreateEntity(Type) makes.
        /// </summary>
        public static IEntityCore CreateEntityUsingRelation(IEntityRelation StartToNewEntityRelation, Type AnyEntityInAssembly)
        {
            Type myEntityType = GetRelationEndEntityType(StartToNewEntityRelation, AnyEntityInAssembly);
            return (IEntityCore)System.Activator.CreateInstance(myEntityType);
        }
        public static IEntityCollectionCore GetRelatedEntityCollection(IEntityCore myRootEntity, IEntityRelation EntityToRelatedEntity)
        {
            return GetRelatedEntityCollection(myRootEntity, EntityToRelatedEntity, false);
        }
        /// <summary>
        /// A missing or null related member gives null. A related member that is a single entity
        /// throws ArgumentException.
        /// </summary>
        public static IEntityCollectionCore GetRelatedEntityCollection(IEntityCore myRootEntity, IEntityRelation EntityToRelatedEntity, bool RequirePrefetch)
        {
            object RelatedItem = GetRelatedObject(myRootEntity, EntityToRelatedEntity, RequirePrefetch);

            if (RelatedItem == null) return null;

            if (RelatedItem is IEntityCollectionCore) return (IEntityCollectionCore)RelatedItem; else throw new ArgumentException("EntityRelation did not return an EntityCollection!");
        }

        public static IEntityCore GetRelatedEntity(IEntityCore myRootEntity, IEntityRelation EntityToRelatedEntity)
        {
            return GetRelatedEntity(myRootEntity, EntityToRelatedEntity, false);
        }
        /// <summary>
        /// The reverse check of GetRelatedEntityCollection: a related collection throws rather than
        /// yielding one of its entities.
        /// </summary>
        public static IEntityCore GetRelatedEntity(IEntityCore myRootEntity, IEntityRelation EntityToRelatedEntity, bool RequirePrefetch)
        {
            object RelatedItem = GetRelatedObject(myRootEntity, EntityToRelatedEntity, RequirePrefetch);

            if (RelatedItem == null) return null;

            if (RelatedItem is IEntityCore) return (IEntityCore)RelatedItem; else throw new Exception("EntityRelation did not return an Entity!");
        }
        public static object GetRelatedObject(IEntityCore myRootEntity, IEntityRelation EntityToRelatedEntity)
        {
            return GetRelatedObject(myRootEntity, EntityToRelatedEntity, false);
        }
        public static object GetRelatedObject(IEntityCore myRootEntity, IEntityRelation EntityToRelatedEntity, bool RequirePrefetch)
        {
            if (myRootEntity == null) throw new ArgumentException("RootEntity cannot be nothing");
            // A relation with no mapped field name has no member to read, so null is returned
            // before any lookup.
            if (string.IsNullOrEmpty(EntityToRelatedEntity.MappedFieldName)) return null;
            object RelatedItem = null;
            // For a self-servicing entity with RequirePrefetch, the item comes from
            // GetRelatedData's dictionary of related data the entity already holds, instead of
            // from the property; a mapped name missing there throws KeyNotFoundException. Adapter
            // entities, and self-servicing ones without the flag, read the member itself.
            if (GetDataAccessType<IEntityCore>(myRootEntity) == DataAccessType.SelfServicing && RequirePrefetch)
            {
                EntityBase myRootEntityEntityBase = (EntityBase)myRootEntity;
                Dictionary<string, object> RelatedEntitiesDictionary = myRootEntityEntityBase.GetRelatedData();
                RelatedItem = RelatedEntitiesDictionary[EntityToRelatedEntity.MappedFieldName];
            }
            else
            {
                // use reflection against the Entity and MappedFieldName
                RelatedItem = ReflectionHelper.GetMemberValue(myRootEntity, EntityToRelatedEntity.MappedFieldName);
            }
            // A non-null value that is neither an entity nor a collection throws, so callers only
            // ever see those two kinds or null.
            if (RelatedItem != null)
            {
                if (!(RelatedItem is IEntityCore))
                {
                    if (!(RelatedItem is IEntityCollectionCore))
                    {
                        throw new Exception("For some strange reason - Related Object is not an Entity or an EntityCollection!");
                    }
                }
            }

            return RelatedItem;
        }

        /// <summary>
        /// Reads the field at the relation's FK field index from myEntity, so myEntity must be the
        /// FK side of the relation. The current value is returned as is, null included.
        /// </summary>
        public static object GetRelatedEntityID(IEntityCore myEntity, IEntityRelation EntityToRelatedEntity)
        {
            if (myEntity == null) throw new ArgumentException("Entity cannot be nothing");
            IFieldInfo f = GetForeignKeyField(EntityToRelatedEntity);
            return GetEntityField(myEntity, f.FieldIndex).CurrentValue;
        }

        /// <summary>
        /// With a related entity: if the mapped member holds a collection, the entity is added
        /// unless it is already there; otherwise it is assigned to the member by reflection. With
        /// null, only the FK fields are set to null through SetRelatedEntityID, and the mapped
        /// member is not assigned.
        /// </summary>
        public static void SetRelatedEntity(IEntityCore myEntity, IEntityCore RelatedEntity, IEntityRelation EntityToRelatedEntity)
        {
            if (myEntity == null) throw new ArgumentException("Root Entity cannot be nothing");
            if (EntityToRelatedEntity.MappedFieldName == null) throw new ArgumentException("Invalid Relation - Mapped Field name is blank!  Is this Relation set to hidden in the designer?");

            if (RelatedEntity != null)
            {
                // Read with RequirePrefetch, so a self-servicing entity's collection comes from
                // its held related data.
                object RelatedItem = GetRelatedObject(myEntity, EntityToRelatedEntity, true);
                if (RelatedItem is IEntityCollectionCore)
                {
                    if (!CollectionHelper.Contains((IEntityCollectionCore)RelatedItem, RelatedEntity))
                    {
                        CollectionHelper.Add((IEntityCollectionCore)RelatedItem, RelatedEntity);
                    }
                }
                else
                {
                    // use reflection against the Entity and MappedFieldName
                    ReflectionHelper.SetPropertyValue(myEntity, EntityToRelatedEntity.MappedFieldName, RelatedEntity);
                }
            }
            else
            {
                // null out the forein key fields on myEntity
                SetRelatedEntityID(myEntity, null, EntityToRelatedEntity);
            }


        }
        /// <summary>
        /// Reads the related entity's value at the relation's PK field index and writes it, by
        /// reflection, to the property on myEntity named after the relation's FK field. With no
        /// related entity, null is written. Only single-field keys are handled; a composite key
        /// throws in GetForeignKeyField or GetPrimaryKeyField.
        /// </summary>
        public static void SetRelatedEntityID(IEntityCore myEntity, IEntityCore RelatedEntity, IEntityRelation EntityToRelatedEntity)
        {
            if (myEntity == null) throw new ArgumentException("Root Entity cannot be nothing");
            IFieldInfo fk = GetForeignKeyField(EntityToRelatedEntity);

            IFieldInfo pk = GetPrimaryKeyField(EntityToRelatedEntity);
            object pkVal;
            if (RelatedEntity != null)
            {
                pkVal = RelatedEntity.GetCurrentFieldValue(pk.FieldIndex);
            }
            else
            {
                pkVal = null;
            }


            // use reflection against the Entity and MappedFieldName
            ReflectionHelper.SetPropertyValue(myEntity, fk.Name, pkVal);

        }
        /// <summary>
        /// Children are detached before the entity leaves its parents.
        /// </summary>
        public static void RemoveAllRelatedEntities(IEntityCore myRootEntity, bool AlsoRemoveFromRemovedEntitesTracker, bool ClearForeignKeys)
        {
            RemoveAllChildren(myRootEntity, AlsoRemoveFromRemovedEntitesTracker, ClearForeignKeys);
            RemoveFromAllParents(myRootEntity, AlsoRemoveFromRemovedEntitesTracker, ClearForeignKeys);
        }

        public static void RemoveAllChildren(IEntityCore myRootEntity)
        {
            RemoveAllChildren(myRootEntity, false, false);
        }

        /// <summary>
        /// For each loaded child collection, entities are removed one by one while a disconnected
        /// copy is iterated, so the live collection can shrink safely. Removed entities are
        /// remembered so that, when AlsoRemoveFromRemovedEntitesTracker is set, they can also be
        /// taken out of the collection's removed-entities tracker afterwards.
        /// </summary>
        public static void RemoveAllChildren(IEntityCore myRootEntity, bool AlsoRemoveFromRemovedEntitesTracker, bool ClearForeignKeys)
        {
            Dictionary<IEntityRelation, IEntityCollectionCore> children = GetChildEntities(myRootEntity, true, false);
            foreach (IEntityRelation r in children.Keys)
            {
                // Computed before the null check, so the reverse lookup runs even for a relation
                // whose collection is null, and it throws if no reverse relation exists.
                IEntityRelation switchedPerspective = GetRelationSwitchedPerspective(r, myRootEntity);
                IEntityCollectionCore childCollection = children[r];
                if (childCollection != null)
                {
                    IEntityCollectionCore disconnectedTestCollection = GetEntityCollectionCoreDisconnected(childCollection);
                    List<IEntityCore> newlyRemovedEntities = new List<IEntityCore>();
                    foreach (object e in disconnectedTestCollection)
                    {
                        IEntityCore myEntity = (IEntityCore)e;
                        CollectionHelper.Remove(childCollection, myEntity);
                        newlyRemovedEntities.Add(myEntity);
                        // The child-to-root relation from GetRelationSwitchedPerspective is what
                        // SetRelatedEntity needs, since the child is the FK side whose keys are
                        // set to null.
                        if (ClearForeignKeys) SetRelatedEntity(myEntity, null, switchedPerspective);
                    }
                    // Tracker cleanup waits until every child is removed, because each removal may
                    // add the child to the tracker.
                    IEntityCollectionCore rt = CollectionHelper.RemovedEntitiesTracker(childCollection);
                    if (AlsoRemoveFromRemovedEntitesTracker && rt != null)
                    {
                        foreach (IEntityCore nre in newlyRemovedEntities)
                        {
                            CollectionHelper.Remove(rt, nre);
                        }
                    }
                }
            }
        }

        public static void RemoveFromAllParents(IEntityCore myEntity)
        {
            RemoveFromAllParents(myEntity, false, false);
        }

        /// <summary>
        /// For each loaded, non-null parent, the relation is switched to the parent's side to find
        /// the parent collection that holds this child. The child is removed from that collection,
        /// and optionally from its removed-entities tracker. With ClearForeignKeys, the child's FK
        /// is set to null through the original child-to-parent relation.
        /// </summary>
        public static void RemoveFromAllParents(IEntityCore childEntity, bool AlsoRemoveFromRemovedEntitesTracker, bool ClearForeignKeys)
        {
            // RequirePrefetch is true, so only parents the entity already holds are visited and a
            // self-servicing entity loads nothing new.
            Dictionary<IEntityRelation, IEntityCore> parents = GetParentEntities(childEntity, true, false);
            foreach (IEntityRelation r in parents.Keys)
            {
                IEntityCore parentEntity = parents[r];
                if (parentEntity != null)
                {
                    IEntityRelation switchedPerspective = GetRelationSwitchedPerspective(r, childEntity);
                    IEntityCollectionCore parentCollection = GetRelatedEntityCollection(parentEntity, switchedPerspective, true);
                    CollectionHelper.Remove(parentCollection, childEntity);
                    IEntityCollectionCore removedTracker = CollectionHelper.RemovedEntitiesTracker(parentCollection);
                    if (AlsoRemoveFromRemovedEntitesTracker && removedTracker != null)
                    {
                        CollectionHelper.Remove(removedTracker, childEntity);
                    }
                    if (ClearForeignKeys) SetRelatedEntity(childEntity, null, r);
                }
            }
        }

        public static void RemoveFromAllParents(IEntityCollectionCore myEntities)
        {
            RemoveFromAllParents(myEntities, false);
        }

        /// <summary>
        /// Foreign keys are kept, because false is passed for ClearForeignKeys. The loop runs over a
        /// disconnected copy, since a parent's own collection empties during it.
        /// </summary>
        public static void RemoveFromAllParents(IEntityCollectionCore myEntities, bool AlsoRemoveFromRemovedEntitesTracker)
        {
            foreach (IEntityCore e in GetEntityCollectionCoreDisconnected(myEntities))
            {
                RemoveFromAllParents(e, AlsoRemoveFromRemovedEntitesTracker, false);
            }
        }

        /// <summary>
        /// Defaults to comparing everything, values and DB values included, and requires non-null
        /// values.
        /// </summary>
        public static bool PrimaryKeysMatch(IEntityCore myEntity1, IEntityCore myEntity2)
        {
            return PrimaryKeysMatch(myEntity1, myEntity2, EntityFieldMatchLevel.All);
        }

        public static bool PrimaryKeysMatch(IEntityCore myEntity1, IEntityCore myEntity2, EntityFieldMatchLevel FieldMatchLevel)
        {
            return PrimaryKeysMatch(myEntity1, myEntity2, FieldMatchLevel, true);
        }

        /// <summary>
        /// Converts the PK field lists to typed lists, which throws ArgumentException on an element
        /// of another type, then compares them position by position. Entities with different
        /// numbers of PK fields never match.
        /// </summary>
        public static bool PrimaryKeysMatch(IEntityCore myEntity1, IEntityCore myEntity2, EntityFieldMatchLevel FieldMatchLevel, bool RequireNotNullValue)
        {
            IList<IEntityFieldCore> eLeft = CastIListToStrongType<IEntityFieldCore>(myEntity1.PrimaryKeyFields);
            IList<IEntityFieldCore> eRight = CastIListToStrongType<IEntityFieldCore>(myEntity2.PrimaryKeyFields);
            return FieldsMatch(eLeft, eRight, FieldMatchLevel, RequireNotNullValue);
        }

        /// <summary>
        /// Each field is cloned on its own, and the returned list is new.
        /// </summary>
        public static IList<IEntityFieldCore> CreateEntityFieldClones(IEntityCore myEntity, IList<IEntityFieldCore> myEntityFields)
        {
            List<IEntityFieldCore> EntityFields = new List<IEntityFieldCore>();
            IEntityFieldCore newEntityField;
            foreach (IEntityFieldCore f in myEntityFields)
            {
                newEntityField = CreateEntityFieldClone(myEntity, f);
                EntityFields.Add(newEntityField);
            }
            return EntityFields;
        }


        /// <summary>
        /// Values are returned in field order, nulls included.
        /// </summary>
        public static IList<object> GetCurrentValues(IList<IEntityFieldCore> argEntityFields)
        {
            List<object> theValues = new List<object>();
            foreach (IEntityFieldCore ef in argEntityFields)
            {
                theValues.Add(ef.CurrentValue);
            }
            return theValues;
        }

        /// <summary>
        /// Copies into a new typed list, checking each element. The first element not of TType
        /// throws ArgumentException naming its runtime type.
        /// </summary>
        public static IList<TType> CastIListToStrongType<TType>(IList argList)
        {
            List<TType> theNewList = new List<TType>();
            foreach (object o in argList)
            {
                if (!(o is TType))
                {
                    throw new ArgumentException("Cannot Cast IList to IList(Of " + typeof(TType).Name + "). List Element is of Type: " + o.GetType().Name);
                }
                theNewList.Add((TType)o);
            }
            return theNewList;
        }

        public static bool FieldsMatch(IList<IEntityFieldCore> myFields1, IList<IEntityFieldCore> myFields2)
        {
            // AllExceptValues compares metadata only, yet this list overload still requires at
            // least one non-null current value, because the next overload passes true.
            return FieldsMatch(myFields1, myFields2, LLBLGenCommon.EntityFieldMatchLevel.AllExceptValues);
        }

        public static bool FieldsMatch(IList<IEntityFieldCore> myFields1, IList<IEntityFieldCore> myFields2, EntityFieldMatchLevel FieldMatchLevel)
        {
            return FieldsMatch(myFields1, myFields2, FieldMatchLevel, true);
        }

        /// <summary>
        /// Pairs fields by position and ANDs every pair's result with the non-short-circuit &amp;,
        /// so all pairs are compared. Pairs are compared without the per-field null requirement.
        /// Instead, with RequireAtLeastOneNotNullValue, the whole result is false unless some field
        /// on either side has a current value. Null lists, or lists of different lengths, give
        /// false.
        /// </summary>
        public static bool FieldsMatch(IList<IEntityFieldCore> myFields1, IList<IEntityFieldCore> myFields2, EntityFieldMatchLevel FieldMatchLevel, bool RequireAtLeastOneNotNullValue)
        {

            if (myFields1 == null || myFields2 == null) return false;
            if (myFields1.Count != myFields2.Count) return false;

            bool matched = true;
            bool atLeastOneNotNull = false;
            foreach (IEntityFieldCore f1 in myFields1)
            {
                int f1Index = myFields1.IndexOf(f1);
                IEntityFieldCore f2 = myFields2[f1Index];
                matched = matched & LLBLGenCommon.FieldsMatch(f1, f2, FieldMatchLevel, false);
                if (f1.CurrentValue != null || f2.CurrentValue != null) atLeastOneNotNull = true;
            }

            // Two one-field lists whose values are both null match per field at CurrentValuesOnly,
            // since ValuesMatch then allows nulls, but this step makes the list result false. Two
            // empty lists match only when the flag is false.
            if (RequireAtLeastOneNotNullValue)
            {
                matched = matched & atLeastOneNotNull;
            }

            return matched;

        }

        public static bool FieldsMatch(IEntityFieldCore myField1, IEntityFieldCore myField2)
        {
            return FieldsMatch(myField1, myField2, LLBLGenCommon.EntityFieldMatchLevel.AllExceptValues);
        }

        public static bool FieldsMatch(IEntityFieldCore myField1, IEntityFieldCore myField2, EntityFieldMatchLevel FieldMatchLevel)
        {
            return FieldsMatch(myField1, myField2, FieldMatchLevel, false);
        }

        /// <summary>
        /// Always compares containing object names, data type, field index, name and the nullable,
        /// PK, read-only and FK flags. All and AllExceptValues add derived-table, aggregate, alias,
        /// multi-target, length, precision and scale. Every level except AllExceptValues compares
        /// current values, and All and CurrentAndDBValues also compare DbValue. A null field on
        /// either side gives false.
        /// </summary>
        public static bool FieldsMatch(IEntityFieldCore myField1, IEntityFieldCore myField2, EntityFieldMatchLevel FieldMatchLevel, bool RequireNotNullValue)
        {

            if (myField1 == null || myField2 == null) return false;


            bool StructureMatch = true;
            StructureMatch = StructureMatch && myField1.ContainingObjectName == myField2.ContainingObjectName;
            // Each loaded type has one Type object, so reference equality works as a type equality
            // test here.
            StructureMatch = StructureMatch && object.ReferenceEquals(myField1.DataType, myField2.DataType);
            StructureMatch = StructureMatch && myField1.ActualContainingObjectName == myField2.ActualContainingObjectName;
            StructureMatch = StructureMatch && myField1.FieldIndex == myField2.FieldIndex;
            StructureMatch = StructureMatch && myField1.Name == myField2.Name;
            StructureMatch = StructureMatch && myField1.IsNullable == myField2.IsNullable;
            StructureMatch = StructureMatch && myField1.IsPrimaryKey == myField2.IsPrimaryKey;
            StructureMatch = StructureMatch && myField1.IsReadOnly == myField2.IsReadOnly;
            StructureMatch = StructureMatch && myField1.IsForeignKey == myField2.IsForeignKey;
            if (FieldMatchLevel == EntityFieldMatchLevel.All || FieldMatchLevel == EntityFieldMatchLevel.AllExceptValues)
            {
                StructureMatch = StructureMatch && myField1.ActAsDerivedTableField == myField2.ActAsDerivedTableField;
                StructureMatch = StructureMatch && myField1.AggregateFunctionToApply == myField2.AggregateFunctionToApply;
                StructureMatch = StructureMatch && myField1.Alias == myField2.Alias;
                StructureMatch = StructureMatch && myField1.IsInMultiTargetEntity == myField2.IsInMultiTargetEntity;
                StructureMatch = StructureMatch && myField1.MaxLength == myField2.MaxLength;
                StructureMatch = StructureMatch && myField1.ObjectAlias == myField2.ObjectAlias;
                StructureMatch = StructureMatch && myField1.Precision == myField2.Precision;
                StructureMatch = StructureMatch && myField1.Scale == myField2.Scale;
            }

            if (FieldMatchLevel != EntityFieldMatchLevel.AllExceptValues)
            {
                // The null rule is inverted here: when non-null values are required, two null
                // current values do not match.
                StructureMatch = StructureMatch && ValuesMatch(myField1.CurrentValue, myField2.CurrentValue, !RequireNotNullValue);
                if (FieldMatchLevel != EntityFieldMatchLevel.CurrentValuesOnly)
                {
                    StructureMatch = StructureMatch && object.Equals(myField1.DbValue, myField2.DbValue);
                }
            }
            // A final IsNull check on both fields, which applies even at AllExceptValues, where no
            // values are otherwise compared.
            if (RequireNotNullValue)
            {
                StructureMatch = StructureMatch && !myField1.IsNull && !myField2.IsNull;
            }

            return StructureMatch;
        }

        public static bool ValuesMatch(object myValue1, object myValue2)
        {
            return ValuesMatch(myValue1, myValue2, false);
        }

        /// <summary>
        /// Both null returns AllowNulls, and one null returns false. Different runtime types never
        /// match, so a boxed int 5 and a long 5 compare false. With AllowNulls false, Guid.Empty on
        /// either side counts as no value and fails. All other values are compared with
        /// object.Equals.
        /// </summary>
        public static bool ValuesMatch(object myValue1, object myValue2, bool AllowNulls)
        {
            if (myValue1 == null && myValue2 == null)
            {
                return AllowNulls;
            }
            else if (myValue1 == null && myValue2 != null || myValue1 != null && myValue2 == null)
            {
                return false;
            }

            if (!object.Equals(myValue1.GetType(), myValue2.GetType())) return false;

            if (myValue1.GetType() == typeof(System.Guid))
            {
                if (!AllowNulls)
                {
                    if ((System.Guid)myValue1 == System.Guid.Empty || (System.Guid)myValue2 == System.Guid.Empty)
                    {
                        return false;
                    }
                }
            }
            else
            {
                if (!AllowNulls)
                {
                    if (myValue1 == null || myValue2 == null)
                    {
                        return false;
                    }
                }
            }
            return object.Equals(myValue1, myValue2);
        }

        /// <summary>
        /// Compares only the owner names of the first PK and first FK field, plus aliases, join
        /// settings, mapped field name, sides and relation type. Field names are not compared, and
        /// all checks short-circuit after the first difference.
        /// </summary>
        public static bool RelationsMatch(IEntityRelation myRelation1, IEntityRelation myRelation2)
        {
            bool StructureMatch = true;
            StructureMatch = StructureMatch && myRelation1.GetPKEntityFieldCore(0).ContainingObjectName == myRelation2.GetPKEntityFieldCore(0).ContainingObjectName;
            StructureMatch = StructureMatch && myRelation1.GetFKEntityFieldCore(0).ContainingObjectName == myRelation2.GetFKEntityFieldCore(0).ContainingObjectName;
            StructureMatch = StructureMatch && myRelation1.GetPKEntityFieldCore(0).ActualContainingObjectName == myRelation2.GetPKEntityFieldCore(0).ActualContainingObjectName;
            StructureMatch = StructureMatch && myRelation1.GetFKEntityFieldCore(0).ActualContainingObjectName == myRelation2.GetFKEntityFieldCore(0).ActualContainingObjectName;
            StructureMatch = StructureMatch && myRelation1.AliasEndEntity == myRelation2.AliasEndEntity;
            StructureMatch = StructureMatch && myRelation1.AliasFKSide == myRelation2.AliasFKSide;
            StructureMatch = StructureMatch && ((IRelation)myRelation1).AliasLeftOperand == ((IRelation)myRelation2).AliasLeftOperand;
            StructureMatch = StructureMatch && myRelation1.AliasPKSide == myRelation2.AliasPKSide;
            StructureMatch = StructureMatch && ((IRelation)myRelation1).AliasRightOperand == ((IRelation)myRelation2).AliasRightOperand;
            StructureMatch = StructureMatch && myRelation1.AliasStartEntity == myRelation2.AliasStartEntity;
            StructureMatch = StructureMatch && myRelation1.AmountFields == myRelation2.AmountFields;
            StructureMatch = StructureMatch && myRelation1.CustomFilterReplacesOnClause == myRelation2.CustomFilterReplacesOnClause;
            StructureMatch = StructureMatch && myRelation1.HintForJoins == myRelation2.HintForJoins;
            StructureMatch = StructureMatch && myRelation1.IsHierarchyRelation == myRelation2.IsHierarchyRelation;
            StructureMatch = StructureMatch && myRelation1.IsWeak == myRelation2.IsWeak;
            StructureMatch = StructureMatch && ((IRelation)myRelation1).JoinType == ((IRelation)myRelation2).JoinType;
            StructureMatch = StructureMatch && myRelation1.MappedFieldName == myRelation2.MappedFieldName;
            StructureMatch = StructureMatch && ((IRelation)myRelation1).StartElementIsPkSide == ((IRelation)myRelation2).StartElementIsPkSide;
            StructureMatch = StructureMatch && myRelation1.StartEntityIsPkSide == myRelation2.StartEntityIsPkSide;
            StructureMatch = StructureMatch && myRelation1.TypeOfRelation == myRelation2.TypeOfRelation;

            return StructureMatch;
        }
        /// <summary>
        /// Uses ClonedObjectID | SamePrimaryKey, which is 1 | 2 = 3. BinaryEquals(3, 4) and
        /// BinaryEquals(3, 8) are false, so only ObjectID clones and other instances with the same
        /// PK count, and the instance itself never does.
        /// </summary>
        public static bool EntityHasClone(IEntityCollectionCore myCollection, IEntityCore myEntity)
        {
            IEntityCore myOriginal = GetEntityInCollection((IList)myCollection, myEntity, CloneMatchLevel.ClonedObjectID | CloneMatchLevel.SamePrimaryKey);
            return myOriginal != null;
        }

        public static IEntityCore GetEntityInCollection(IEntityViewContainer myView, IEntityCore myEntity)
        {
            // The view is turned into a new collection first, so only entities the view currently
            // shows are searched.
            return GetEntityInCollection((IList)myView.ToEntityCollection(), myEntity, CloneMatchLevel.AnyMatch);
        }

        public static IEntityCore GetEntityInCollection(IEntityCollectionCore myCollection, IEntityCore myEntity)
        {
            return GetEntityInCollection((IList)myCollection, myEntity, CloneMatchLevel.AnyMatch);
        }

        /// <summary>
        /// Sorts every collection entity into three buckets: the very same instance, other
        /// instances sharing its ObjectID, and other instances whose current PK values match. The
        /// requested bits then pick buckets in that order, and each later bucket with exactly one
        /// entry overwrites the earlier result. AnyMatch (4) turns all three on, so under it a
        /// different instance with the same PK wins over the instance itself. A null collection or
        /// entity gives null.
        /// </summary>
        public static IEntityCore GetEntityInCollection(IList myCollection, IEntityCore myEntity, CloneMatchLevel myMatchLevel)
        {

            if (myCollection == null || myEntity == null) return null;

            Dictionary<CloneMatchLevel, List<IEntityCore>> lists = new Dictionary<CloneMatchLevel, List<IEntityCore>>();
            lists.Add(CloneMatchLevel.SameInstanceOnly, new List<IEntityCore>());
            lists.Add(CloneMatchLevel.ClonedObjectID, new List<IEntityCore>());
            lists.Add(CloneMatchLevel.SamePrimaryKey, new List<IEntityCore>());

            foreach (object node in myCollection)
            {
                IEntityCore thisEntity = (IEntityCore)node;
                if (object.ReferenceEquals(thisEntity, myEntity)) lists[CloneMatchLevel.SameInstanceOnly].Add(thisEntity);
                if (!object.ReferenceEquals(thisEntity, myEntity) && thisEntity.ObjectID == myEntity.ObjectID) lists[CloneMatchLevel.ClonedObjectID].Add(thisEntity);
                // PK matching uses CurrentValuesOnly with non-null values required, so new
                // entities without PK values never match each other by key.
                if (!object.ReferenceEquals(thisEntity, myEntity) && LLBLGenCommon.PrimaryKeysMatch(myEntity, thisEntity, EntityFieldMatchLevel.CurrentValuesOnly, true)) lists[CloneMatchLevel.SamePrimaryKey].Add(thisEntity);

            }

            IEntityCore myReturn = null;
            List<IEntityCore> myWorkingList;
            // The non-short-circuit | evaluates both BinaryEquals calls, and either bit enables
            // this bucket.
            if (BinaryEquals((int)myMatchLevel, (int)CloneMatchLevel.AnyMatch) | BinaryEquals((int)myMatchLevel, (int)CloneMatchLevel.SameInstanceOnly))
            {
                myWorkingList = lists[CloneMatchLevel.SameInstanceOnly];
                if (myWorkingList.Count == 1) myReturn = myWorkingList[0];
            }

            if (BinaryEquals((int)myMatchLevel, (int)CloneMatchLevel.AnyMatch) | BinaryEquals((int)myMatchLevel, (int)CloneMatchLevel.ClonedObjectID))
            {
                myWorkingList = lists[CloneMatchLevel.ClonedObjectID];
                if (myWorkingList.Count == 1) myReturn = myWorkingList[0];
                // Several ObjectID clones, or below several PK matches, throw instead of picking
                // one.
                if (myWorkingList.Count > 1) throw new Exception("Found more than one ObjectID clone of your Entity in the EntityCollection! I don't know which one to return!");
            }

            if (BinaryEquals((int)myMatchLevel, (int)CloneMatchLevel.AnyMatch) | BinaryEquals((int)myMatchLevel, (int)CloneMatchLevel.SamePrimaryKey))
            {
                myWorkingList = lists[CloneMatchLevel.SamePrimaryKey];
                if (myWorkingList.Count == 1) myReturn = myWorkingList[0];
                if (myWorkingList.Count > 1) throw new Exception("Found more than one other Entity instance with the same PrimaryKey as your Entity in the EntityCollection! I don't know which one to return!");
            }

            if (myReturn != null)
            {
                // A match of another runtime type than myEntity throws, even when its keys match.
                if (!object.Equals(myEntity.GetType(), myReturn.GetType()))
                {
                    throw new Exception("MATCHING WENT TERRIBLY WRONG!!");
                }
            }

            return myReturn;

        }
        public static IEntity RefetchEntity(IEntity myEntity)
        {
            return RefetchEntity(myEntity, false);
        }
        /// <summary>
        /// Without FullRefetch the entity refetches itself, and the same instance is returned. With
        /// it, a new collection of the entity's type is queried on the PK field's DbValue, so a
        /// changed but unsaved PK value is ignored. The single fetched entity is a new instance.
        /// Zero or several rows throw.
        /// </summary>
        public static IEntity RefetchEntity(IEntity myEntity, bool FullRefetch)
        {

            // A null entity returns null in both modes.
            if (myEntity == null) return null;

            if (!FullRefetch)
            {
                myEntity.Refetch();
                return myEntity;
            }
            else
            {
                // Create a collection of that type
                IEntityCollection myCollection = myEntity.GetEntityFactory().CreateEntityCollection();
                // retrieve the primary key field name for this collection
                IEntityField myEntityField = (IEntityField)GetPrimaryKeyField(myCollection);

                // get the value of the primary key field for the incoming source entity
                object PKValue = ((IEntityCore)myEntity).GetFieldByName(myEntityField.Name).DbValue;

                // create a new empty predicate expression
                PredicateExpression pe = new PredicateExpression();
                // create the filter
                FieldCompareValuePredicate myPredicate = new FieldCompareValuePredicate(myEntityField, ComparisonOperator.Equal, PKValue);
                // add the filter to the predicate expression
                pe.Add(myPredicate);

                // fetch the collection using the predicate expression
                myCollection.GetMulti(pe);

                // if only one entity comes back then return it
                if (myCollection.Count == 0)
                {
                    throw new Exception("Cannot retrieve entity from Database - Entity does not exist!");
                }
                if (myCollection.Count > 1)
                {
                    throw new Exception("Database Intregrity Breach! Cannot retrieve entity from Database - More than one entity with same Primary Key!");
                }

                return myCollection[0];
            }

        }

        public static string GetEntityNameOfForeignKey(IEntityRelation argRelation)
        {
            // These key helpers accept only single-field keys. More than one field on the side
            // they read throws, and the message names the relation's mapped field or its
            // end-entity alias.
            if (argRelation.GetAllFKEntityFieldCoreObjects().Count > 1)
            {
                throw new Exception("Cannot map to complex Primary key Relation: " + argRelation.MappedFieldName);
            }
            return argRelation.GetFKEntityFieldCore(0).ContainingObjectName;
        }

        public static string GetEntityNameOfPrimaryKey(IEntityRelation argRelation)
        {
            if (argRelation.GetAllPKEntityFieldCoreObjects().Count > 1)
            {
                throw new Exception("Cannot map to complex Primary key Relation: " + argRelation.MappedFieldName);
            }
            return argRelation.GetPKEntityFieldCore(0).ContainingObjectName;
        }

        public static string GetPrimaryKeyFieldName(IEntityRelation argRelation)
        {
            if (argRelation.GetAllPKEntityFieldCoreObjects().Count > 1)
            {
                throw new Exception("Cannot map to complex Primary key Relation: " + argRelation.MappedFieldName);
            }
            return argRelation.GetPKEntityFieldCore(0).Name;
        }

        /// <summary>
        /// Returns the name of the relation's only FK field. A composite FK throws inside
        /// GetForeignKeyField.
        /// </summary>
        public static string GetForeignKeyFieldName(IEntityRelation argRelation)
        {
            IEntityFieldCore myEntityField = GetForeignKeyField(argRelation);
            if (myEntityField != null) return myEntityField.Name; else return null;
        }
        public static IEntityFieldCore GetForeignKeyField(IEntityRelation argRelation)
        {
            if (argRelation.GetAllFKEntityFieldCoreObjects().Count > 1)
            {
                throw new Exception("Cannot map to complex Foreign key Relation: " + argRelation.AliasEndEntity);
            }
            return argRelation.GetFKEntityFieldCore(0);
        }
        public static string GetPrimaryKeyFieldName(IEntityCollectionCore argCollection)
        {
            IEntityFieldCore myEntityField = GetPrimaryKeyField(argCollection);
            if (myEntityField != null) return myEntityField.Name; else return null;
        }
        /// <summary>
        /// Keeps only PK fields whose containing object name equals the factory's entity name, then
        /// requires exactly one. More than one throws, and none makes pkFields[0] throw
        /// ArgumentOutOfRangeException. A null entity returns null.
        /// </summary>
        public static IEntityFieldCore GetPrimaryKeyField(IEntityCore myEntity)
        {
            if (myEntity == null) return null;
            List<IEntityFieldCore> pkFields = new List<IEntityFieldCore>();
            foreach (IEntityFieldCore f in myEntity.PrimaryKeyFields)
            {
                if (f.ContainingObjectName == GetEntityFactoryCore(myEntity).ForEntityName)
                {
                    pkFields.Add(f);
                }
            }
            if (pkFields.Count > 1)
            {
                throw new Exception("Cannot map to complex Primary key on Entity: " + myEntity.LLBLGenProEntityName);
            }
            return pkFields[0];
        }
        public static IEntityFieldCore GetPrimaryKeyField(IEntityCollectionCore argCollection)
        {
            // Uses a throwaway entity made by the collection's factory, so an empty collection
            // still works.
            IEntityCore myEntity = CreateEntity(argCollection);
            return GetPrimaryKeyField(myEntity);
        }
        public static IEntityFieldCore GetPrimaryKeyField(IEntityRelation argRelation)
        {
            if (argRelation.GetAllPKEntityFieldCoreObjects().Count > 1)
            {
                throw new Exception("Cannot map to complex Primary key Relation: " + argRelation.AliasEndEntity);
            }
            return argRelation.GetPKEntityFieldCore(0);
        }
        public static string GetCollectionClassName(IEntityCore argEntity)
        {
            IEntityFactoryCore fact = GetEntityFactoryCore(argEntity);
            return GetCollectionClassName(fact.ForEntityName);
        }
        public static string GetCollectionClassName(string argEntityClassName)
        {
            // Replaces every occurrence of Entity, so CustomerEntity becomes CustomerCollection.
            return argEntityClassName.Replace("Entity", "Collection");
        }
        /// <summary>
        /// Builds an assembly-qualified name from the PK entity's collection class name, using the
        /// given name both as namespace root and as assembly name. For assembly Data and PK entity
        /// XEntity, the name is Data.CollectionClasses.XCollection, Data. Its public parameterless
        /// constructor is then invoked.
        /// </summary>
        public static IEntityCollectionCore GetNewRelatedCollectionUsingTypeFromPrimaryKey(string argDataObjectsAssemblyName, IEntityRelation argRelation)
        {
            string myClassName = GetEntityNameOfPrimaryKey(argRelation);
            string collectionClassName = GetCollectionClassName(myClassName);
            Type collectionType = Type.GetType(argDataObjectsAssemblyName + ".CollectionClasses." + collectionClassName + ", " + argDataObjectsAssemblyName);
            System.Reflection.ConstructorInfo collectionConstructor = collectionType.GetConstructor(new Type[] { });
            return (IEntityCollectionCore)collectionConstructor.Invoke(null);
        }
        /// <summary>
        /// A field not flagged as FK returns null at once. Only many-to-one relations are scanned,
        /// since siblings are classified separately. One with a composite FK throws as soon as it
        /// is reached, and matching is by field name alone.
        /// </summary>
        public static IEntityRelation GetRelationForForeignKey(IEntityCore startEntity, IEntityFieldCore foreignKeyField)
        {
            if (!foreignKeyField.IsForeignKey) return null;
            foreach (IEntityRelation r in FilterRelationsByType(startEntity.GetAllRelations(), SimpleRelationType.MyParent))
            {
                if (r.GetAllFKEntityFieldCoreObjects().Count > 1)
                {
                    throw new Exception("Cannot map to complex Foreign key Relation: " + startEntity.LLBLGenProEntityName + "." + r.MappedFieldName);
                }
                if (foreignKeyField.Name == r.GetFKEntityFieldCore(0).Name)
                {
                    return r;
                }
            }
            return null;
        }

        /// <summary>
        /// The entity's own IsDirty short-circuits. Otherwise ObjectGraphUtils lists the entities
        /// reachable from it in topological order, and the first dirty one returns true. The mode
        /// is fixed to EntireGraph, the enum's only member.
        /// </summary>
        public static bool RecursiveIsDirty(IEntityCore argEntity)
        {

            RecursiveIsDirtyMode mode = RecursiveIsDirtyMode.EntireGraph;

            if (argEntity.IsDirty) return true;

            if (mode == RecursiveIsDirtyMode.EntireGraph)
            {
                ObjectGraphUtils objectGraph = new ObjectGraphUtils();
                IList entities = null;
                if (LLBLGenCommon.GetDataAccessType<IEntityCore>(argEntity) == DataAccessType.Adapter)
                {
                    entities = (IList)objectGraph.ProduceTopologyOrderedList((IEntity2)argEntity);
                }
                else
                {
                    entities = (IList)objectGraph.ProduceTopologyOrderedList((IEntity)argEntity);
                }
                foreach (IEntityCore myEntity in entities)
                {
                    if (myEntity.IsDirty) return true;
                }
            }

            return false;
        }
        public static IEntityFactoryCore GetEntityFactoryCore(IEntityCollectionCore myEntityCollection)
        {
            // Goes through a throwaway entity made by the collection's own factory.
            IEntityCore myEntity = CreateEntity(myEntityCollection);
            return GetEntityFactoryCore(myEntity);
        }

        /// <summary>
        /// Returns null for an object of neither style instead of throwing.
        /// </summary>
        public static IEntityFactoryCore GetEntityFactoryCore(IEntityCore myEntity)
        {
            if (myEntity is IEntity)
            {
                IEntity e = (IEntity)myEntity;
                return e.GetEntityFactory();
            }
            else if (myEntity is IEntity2)
            {
                IEntity2 e2 = (IEntity2)myEntity;
                return e2.GetEntityFactory();
            }
            else
            {
                return null;
            }
        }

        public static bool HasEntityField(Type argEntity, string FieldName)
        {
            IEntityCore myEntity = CreateEntity(argEntity);
            return HasEntityField(myEntity, FieldName);
        }
        /// <summary>
        /// Any exception from the lookup, such as an unknown name, becomes false, and a lookup that
        /// returns null also gives false.
        /// </summary>
        public static bool HasEntityField(IEntityCore argEntity, string FieldName)
        {
            try
            {
                return GetEntityField(argEntity, FieldName) != null;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Looks the name up through the Fields indexer of the entity's style.
        /// </summary>
        public static IEntityFieldCore GetEntityField(IEntityCore argEntity, string FieldName)
        {
            if (GetDataAccessType<IEntityCore>(argEntity) == DataAccessType.SelfServicing)
            {
                return ((IEntity)argEntity).Fields[FieldName];
            }
            else
            {
                return ((IEntity2)argEntity).Fields[FieldName];
            }
        }
        /// <summary>
        /// Looks the index up in the style-independent Fields collection and casts the result.
        /// </summary>
        public static IEntityFieldCore GetEntityField(IEntityCore argEntity, int fieldIndex)
        {
            return (IEntityFieldCore)argEntity.Fields[fieldIndex];
        }

        public static IList<IEntityFieldCore> GetEntityFields(IEntityCore myEntity)
        {
            List<IEntityFieldCore> myNewList = new List<IEntityFieldCore>();
            foreach (IEntityFieldCore f in myEntity.Fields)
            {
                myNewList.Add(f);
            }
            return myNewList;
        }

        public static IList<IEntityFieldCore> GetEntityFields(IEntityCore myEntity, IList<IEntityFieldCore> argFields)
        {
            return GetEntityFields(myEntity, argFields, false);
        }

        /// <summary>
        /// Takes each given field's FieldIndex and returns the field at that index in myEntity, so
        /// fields from another instance of the same type map onto this entity's fields. With Clone,
        /// copies are returned instead of the live field objects.
        /// </summary>
        public static IList<IEntityFieldCore> GetEntityFields(IEntityCore myEntity, IList<IEntityFieldCore> argFields, bool Clone)
        {
            List<IEntityFieldCore> returnFields = new List<IEntityFieldCore>();
            IEntityFieldCore theField;
            foreach (IEntityFieldCore ef in argFields)
            {
                theField = GetEntityField(myEntity, ef.FieldIndex);
                if (Clone) theField = theField.Clone();
                returnFields.Add(theField);
            }
            return returnFields;
        }

        /// <summary>
        /// TypeDescriptor also finds properties added through a type description provider. The name
        /// match is case-sensitive, and an unknown name throws.
        /// </summary>
        public static EntityProperty CreateEntityProperty(Type myEntityType, string propertyName)
        {
            System.ComponentModel.PropertyDescriptorCollection availableProperties = System.ComponentModel.TypeDescriptor.GetProperties(myEntityType);
            System.ComponentModel.PropertyDescriptor descr = availableProperties.Find(propertyName, false);
            if (descr == null) throw new Exception("Could not find PropertyName: " + propertyName + " on EntityType: " + myEntityType.Name);
            return new EntityProperty(descr);
        }

        /// <summary>
        /// The FieldInfo comes from reflection on the entity type, and GetDataAccessType(Type)
        /// instantiates the entity to pick the field class. A self-servicing field is given a null
        /// persistence info, and an adapter field needs none.
        /// </summary>
        public static IEntityFieldCore CreateEntityField(Type myEntityType, string myFieldName)
        {
            IFieldInfo FieldInfo = CreateEntityFieldInfo(myEntityType, myFieldName);
            if (GetDataAccessType(myEntityType) == DataAccessType.SelfServicing)
            {
                return new EntityField(FieldInfo, (IFieldPersistenceInfo)null);
            }
            else
            {
                return new EntityField2(FieldInfo);
            }
        }
        public static IEntityFieldCore CreateEntityFieldClone(IEntityCore myEntity, IEntityFieldCore myField)
        {
            return myField.Clone();
        }
        public static IFieldInfo CreateEntityFieldInfoClone(IEntityFieldCore myField)
        {
            // Copies the field's metadata into a new FieldInfo. Values, aliases and persistence
            // info are not carried over.
            return new FieldInfo(myField.Name, myField.ContainingObjectName,
                                        myField.DataType, myField.IsPrimaryKey,
                                        myField.IsForeignKey, myField.IsReadOnly,
                                        myField.IsNullable, myField.FieldIndex,
                                        myField.MaxLength, myField.Scale, myField.Precision);
        }
        /// <summary>
        /// Reads the member's declared type: property type, field type or method return type. A
        /// property without a setter becomes read-only. Only Nullable&lt;T&gt; types count as
        /// nullable, so a string member is marked not nullable. The containing object name is the
        /// type name with Entity removed, so CustomerEntity gives Customer. The field is never PK
        /// or FK, and its index, length, scale and precision are all 0.
        /// </summary>
        public static IFieldInfo CreateEntityFieldInfo(Type myEntityType, string myFieldName)
        {

            if (!ReflectionHelper.HasMember(myEntityType, myFieldName)) throw new Exception("Cannot GetFieldInfo - Property or Field ('" + myFieldName + "') not found on Type ('" + myEntityType.ToString() + "').  Entity does not have this Calculated Property or this Field was not generated by LLBLGen as a Field on a related Entity!  Are you using Optional parameters?");

            System.Reflection.MemberInfo mbr = ReflectionHelper.GetMemberInfo(myEntityType, myFieldName);
            Type RequestedFieldType = null;
            switch (mbr.MemberType)
            {
                case System.Reflection.MemberTypes.Property:
                    RequestedFieldType = ((System.Reflection.PropertyInfo)mbr).PropertyType;
                    break;
                case System.Reflection.MemberTypes.Field:
                    RequestedFieldType = ((System.Reflection.FieldInfo)mbr).FieldType;
                    break;
                case System.Reflection.MemberTypes.Method:
                    RequestedFieldType = ((System.Reflection.MethodInfo)mbr).ReturnType;
                    break;
            }

            bool readOnly = false;
            if (mbr is System.Reflection.PropertyInfo)
            {
                System.Reflection.PropertyInfo pInfo = (System.Reflection.PropertyInfo)mbr;
                readOnly = !pInfo.CanWrite;
            }

            bool nullable = false;
            if (RequestedFieldType.IsGenericType && RequestedFieldType.GetGenericTypeDefinition().Equals(typeof(Nullable<>)))
            {
                nullable = true;
            }

            return new FieldInfo(myFieldName, myEntityType.Name.Replace("Entity", ""), RequestedFieldType, false, false, readOnly, nullable, 0, 0, 0, 0);
        }
        /// <summary>
        /// The == here is the field class's operator, and its result is a predicate comparing the
        /// field with itself, not a bool. The predicate is wrapped in a new expression.
        /// </summary>
        public static PredicateExpression getTruePredicate(EntityField anyField)
        {
            PredicateExpression TRUE_Expression = new PredicateExpression();
            TRUE_Expression.Add((IPredicate)(anyField == anyField));
            return TRUE_Expression;
        }
        public static PredicateExpression getTruePredicate(EntityField2 anyField)
        {
            PredicateExpression TRUE_Expression = new PredicateExpression();
            TRUE_Expression.Add((IPredicate)(anyField == anyField));
            return TRUE_Expression;
        }
        /// <summary>
        /// Uses the entity's first PK field as the field that is NULL when the join finds no row.
        /// </summary>
        public static PredicateExpression getLeftJoinWHEREClause<TEntity>(TEntity myLeftJoinEntity, PredicateExpression myLeftJoinFilters) where TEntity : IEntityCore
        {
            IEntityFieldCore pkEntityField = myLeftJoinEntity.PrimaryKeyFields[0];
            return getLeftJoinWHEREClause(pkEntityField, myLeftJoinFilters);
        }
        /// <summary>
        /// Builds (field = NULL) OR (field &lt;&gt; NULL AND filters), comparing with DBNull.Value.
        /// Rows whose left-joined entity is absent pass unchanged, while rows that have one must
        /// also pass the given filters.
        /// </summary>
        public static PredicateExpression getLeftJoinWHEREClause(IEntityFieldCore myLeftJoinNULLField, PredicateExpression myLeftJoinFilters)
        {

            PredicateExpression ExpectNULL = new PredicateExpression();
            ExpectNULL.Add(GetCompareValuePredicate(myLeftJoinNULLField, ComparisonOperator.Equal, System.DBNull.Value));

            PredicateExpression ExpectDataFilteredConditionally = new PredicateExpression();
            ExpectDataFilteredConditionally.Add(GetCompareValuePredicate(myLeftJoinNULLField, ComparisonOperator.NotEqual, System.DBNull.Value));
            ExpectDataFilteredConditionally.AddWithAnd(myLeftJoinFilters);

            ExpectNULL.AddWithOr(ExpectDataFilteredConditionally);
            return ExpectNULL;

        }
        /// <summary>
        /// Related members are read with RequirePrefetch, so a self-servicing entity is judged on
        /// the related data it already holds. Any non-empty collection or any non-null single
        /// entity returns true at once. A null entity throws ArgumentNullException.
        /// </summary>
        public static bool HasRelatedEntities(IEntityCore myEntity)
        {
            if (myEntity == null) throw new ArgumentNullException("myEntity");
            foreach (IEntityRelation r in myEntity.GetAllRelations())
            {
                object myRelated = GetRelatedObject(myEntity, r, true);
                if (myRelated != null)
                {
                    if (myRelated is IEntityCollectionCore)
                    {
                        if (((IEntityCollectionCore)myRelated).Count > 0) return true;
                    }
                    else if (myRelated is IEntityCore)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Wraps each entity in its own one-item collection of its runtime type, then merges those
        /// collections by entity name.
        /// </summary>
        public static Dictionary<string, IEntityCollectionCore> CompactEntitiesIntoEntityCollectionsByEntityType(IList<IEntityCore> myEntities)
        {
            List<IEntityCollectionCore> myCollections = new List<IEntityCollectionCore>();
            IEntityCollectionCore myCollection;
            foreach (IEntityCore e in myEntities)
            {
                myCollection = CreateEntityCollectionCore(e);
                CollectionHelper.Add(myCollection, e);
                myCollections.Add(myCollection);
            }

            return CompactEntitiesIntoEntityCollectionsByEntityType(myCollections);
        }

        public static Dictionary<string, IEntityCollectionCore> CompactEntitiesIntoEntityCollectionsByEntityType(IEntityCollectionCore myEntityCollection)
        {
            return CompactEntitiesIntoEntityCollectionsByEntityType(new List<IEntityCollectionCore>(new IEntityCollectionCore[] { myEntityCollection }));
        }

        /// <summary>
        /// Groups collections by their factory's entity name. For each name, it makes an empty
        /// collection from the first collection in the group and adds every entity not already
        /// contained. For example, collections [a1, a2] and [a2, a3] of one type plus [b1] of
        /// another give two keys, the first holding a1, a2 and a3 once each.
        /// </summary>
        public static Dictionary<string, IEntityCollectionCore> CompactEntitiesIntoEntityCollectionsByEntityType(IList<IEntityCollectionCore> myCollections)
        {

            Dictionary<string, List<IEntityCollectionCore>> myCompactedCollections = new Dictionary<string, List<IEntityCollectionCore>>();

            IEntityCollectionCore myCurrentCollection;
            string myCurrentEntityName;
            foreach (IEntityCollectionCore thisCollection in myCollections)
            {
                myCurrentCollection = thisCollection;
                // GetEntityFactoryCore on a collection creates a throwaway entity, so an empty
                // collection still has a group.
                myCurrentEntityName = GetEntityFactoryCore(myCurrentCollection).ForEntityName;
                if (!myCompactedCollections.ContainsKey(myCurrentEntityName)) myCompactedCollections[myCurrentEntityName] = new List<IEntityCollectionCore>();
                myCompactedCollections[myCurrentEntityName].Add(myCurrentCollection);
            }

            Dictionary<string, IEntityCollectionCore> myReturnDictionary = new Dictionary<string, IEntityCollectionCore>();
            foreach (string thisEntityName in myCompactedCollections.Keys)
            {
                myCurrentEntityName = thisEntityName;
                IEntityCollectionCore templateCollection = myCompactedCollections[myCurrentEntityName][0];
                IEntityCollectionCore myNewCollection = CreateEntityCollectionCore(templateCollection, false);
                foreach (IEntityCollectionCore coll in myCompactedCollections[myCurrentEntityName])
                {
                    myCurrentCollection = coll;
                    foreach (IEntityCore thisEntity in myCurrentCollection)
                    {
                        if (!CollectionHelper.Contains(myNewCollection, thisEntity))
                        {
                            CollectionHelper.Add(myNewCollection, thisEntity);
                        }
                    }
                }
                myReturnDictionary.Add(myCurrentEntityName, myNewCollection);
            }

            return myReturnDictionary;

        }

        public static IList<IEntityRelation> GetAllRelations(IEntityCollectionCore myCollection)
        {
            IEntityCore myEntity = CreateEntity(myCollection);
            return myEntity.GetAllRelations();
        }

        public static TEntity CreateNullEntity<TEntity>(IEntityCollectionCore AddToEntityCollection) where TEntity : IEntityCore
        {
            return (TEntity)LLBLGenCommon.CreateNullEntity(typeof(TEntity), AddToEntityCollection);
        }
        public static TEntity CreateNullEntity<TEntity>(IEntityViewContainer AddToEntityView) where TEntity : IEntityCore
        {
            return (TEntity)LLBLGenCommon.CreateNullEntity(typeof(TEntity), AddToEntityView.RelatedCollection);
        }
        /// <summary>
        /// Produces a placeholder row. A new entity is created, detached from related entities with
        /// FKs set to null and removals dropped from trackers, every field is forced to null, and
        /// the entity is added to the collection. It is then marked not new, not dirty and
        /// unchanged, which is the state isNULLEntity tests for.
        /// </summary>
        public static IEntityCore CreateNullEntity(Type EntityType, IEntityCollectionCore AddToEntityCollection)
        {
            IEntityCore myEntity;

            myEntity = CreateEntity(EntityType);
            IEntityFieldCore pkField = GetPrimaryKeyField(myEntity);

            pkField.IsNull = true;
            bool clearForeignKeys = true;
            RemoveAllRelatedEntities(myEntity, true, clearForeignKeys);
            IEntityFieldCore f;
            foreach (object field in myEntity.Fields)
            {
                f = (IEntityFieldCore)field;
                // Writes null as the current value, then IsNull marks the field as null as well.
                f.ForcedCurrentValueWrite(null, null);
                f.IsNull = true;
            }

            CollectionHelper.Add(AddToEntityCollection, myEntity);
            // The flags are reset after the add, so the placeholder ends up neither new nor dirty
            // whatever state adding it left.
            myEntity.IsNew = false;
            myEntity.IsDirty = false;

            foreach (object field in myEntity.Fields)
            {
                f = (IEntityFieldCore)field;
                f.IsChanged = false;
            }

            FieldsHelper.SetIsDirty(myEntity, false);

            return myEntity;

        }

        /// <summary>
        /// An entity counts as the placeholder when its PK current value is null and it is not new.
        /// A saved entity with a real key, or any new entity, is not one.
        /// </summary>
        public static bool isNULLEntity(IEntityCore myEntity)
        {
            IEntityFieldCore myPKField = GetPrimaryKeyField(myEntity);
            return myPKField.CurrentValue == null && !myEntity.IsNew;
        }

        /// <summary>
        /// Scans in collection order and stops at the first placeholder.
        /// </summary>
        public static bool ContainsNULLEntity(IEntityCollectionCore myCollection)
        {
            foreach (IEntityCore e in myCollection)
            {
                if (isNULLEntity(e)) return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the first placeholder in collection order, or null when there is none.
        /// </summary>
        public static IEntityCore GetNULLEntity(IEntityCollectionCore myCollection)
        {
            foreach (IEntityCore e in myCollection)
            {
                if (isNULLEntity(e)) return e;
            }
            return null;
        }

        public static void DeleteEntity(IEntity2 myEntity, bool argInMemoryDelete, IDataAccessAdapter myAdapter)
        {
            DeleteEntity(myEntity, argInMemoryDelete, myAdapter, null);
        }

        /// <summary>
        /// Detaches the entity from all loaded parents, setting its FKs to null, and removes it
        /// from the given collection if that collection holds it. Only when argInMemoryDelete is
        /// false is the adapter asked to delete it in the database.
        /// </summary>
        public static void DeleteEntity(IEntity2 myEntity, bool argInMemoryDelete, IDataAccessAdapter myAdapter, IEntityCollectionCore CollectionToRemoveFrom)
        {
            bool clearForeignKeys = true;
            RemoveFromAllParents(myEntity, false, clearForeignKeys);
            if (CollectionToRemoveFrom != null && CollectionHelper.Contains(CollectionToRemoveFrom, myEntity)) CollectionHelper.Remove(CollectionToRemoveFrom, myEntity);
            if (!argInMemoryDelete) myAdapter.DeleteEntity(myEntity);
        }

        public static void DeleteEntity(IEntity myEntity, bool argInMemoryDelete)
        {
            DeleteEntity(myEntity, argInMemoryDelete, null);
        }

        /// <summary>
        /// Self-servicing form. The in-memory detach is shared with the collection deletes, and the
        /// entity then deletes itself through its own Delete.
        /// </summary>
        public static void DeleteEntity(IEntity myEntity, bool argInMemoryDelete, IEntityCollectionCore CollectionToRemoveFrom)
        {
            DeleteEntityInMemory(myEntity, CollectionToRemoveFrom);
            if (!argInMemoryDelete) myEntity.Delete();
        }

        /// <summary>
        /// The in-memory part shared by the delete helpers. RemoveFromAllParents sets FKs to null,
        /// and the optional collection loses the entity only if it holds it.
        /// </summary>
        private static void DeleteEntityInMemory(IEntityCore myEntity, IEntityCollectionCore CollectionToRemoveFrom)
        {
            bool clearForeignKeys = true;
            RemoveFromAllParents(myEntity, false, clearForeignKeys);
            if (CollectionToRemoveFrom != null && CollectionHelper.Contains(CollectionToRemoveFrom, myEntity)) CollectionHelper.Remove(CollectionToRemoveFrom, myEntity);
        }

        public static void DeleteEntityCollection(IEntityCollection myCollection, bool argInMemoryDelete)
        {
            DeleteEntityCollection(myCollection, argInMemoryDelete, null);
        }

        /// <summary>
        /// Each entity is detached in memory first, then the whole collection is deleted in the
        /// database unless the delete is in memory only. Both run on a disconnected copy, in the
        /// collection's transaction, since a parent's own collection empties as it is detached.
        /// </summary>
        public static void DeleteEntityCollection(IEntityCollection myCollection, bool argInMemoryDelete, IEntityCollectionCore CollectionToRemoveFrom)
        {
            IEntityCollection myEntities = (IEntityCollection)GetEntityCollectionCoreDisconnected(myCollection);
            ((ITransactionalElement)myEntities).Transaction = ((ITransactionalElement)myCollection).Transaction;
            foreach (IEntityCore e in myEntities)
            {
                DeleteEntityInMemory(e, CollectionToRemoveFrom);
            }
            if (!argInMemoryDelete) myEntities.DeleteMulti();
        }

        public static void DeleteEntityCollection(IEntityCollection2 myCollection, bool argInMemoryDelete, IDataAccessAdapter myAdapter)
        {
            DeleteEntityCollection(myCollection, argInMemoryDelete, myAdapter, null);
        }

        /// <summary>
        /// Adapter form of the collection delete. Each entity of the disconnected copy is detached
        /// in memory, then the copy is passed to the adapter's DeleteEntityCollection unless the
        /// delete is in memory only.
        /// </summary>
        public static void DeleteEntityCollection(IEntityCollection2 myCollection, bool argInMemoryDelete, IDataAccessAdapter myAdapter, IEntityCollectionCore CollectionToRemoveFrom)
        {
            IEntityCollection2 myEntities = (IEntityCollection2)GetEntityCollectionCoreDisconnected(myCollection);
            foreach (IEntityCore e in myEntities)
            {
                DeleteEntityInMemory(e, CollectionToRemoveFrom);
            }
            if (!argInMemoryDelete) myAdapter.DeleteEntityCollection(myEntities);
        }

        /// <summary>
        /// Instantiates the entity type only to choose which unit-of-work class to wrap.
        /// </summary>
        public static IUnitOfWorkContainer CreateUnitOfWorkContainer(Type TEntity)
        {
            if (GetDataAccessType(TEntity) == DataAccessType.SelfServicing)
            {
                return new UnitOfWorkContainer<UnitOfWork>(new UnitOfWork());
            }
            else
            {
                return new UnitOfWorkContainer<UnitOfWork2>(new UnitOfWork2());
            }
        }

        public static void CascadeDeleteInMemory(IEntityCollectionCore myCollection)
        {
            CascadeDeleteInMemory(myCollection, false);
        }

        /// <summary>
        /// Iterates a disconnected copy and passes the live collection down, so each entity is
        /// removed from it as it is cascaded.
        /// </summary>
        public static void CascadeDeleteInMemory(IEntityCollectionCore myCollection, bool AlsoRemoveFromRemovedEntitiesTrackers)
        {
            IEntityCollectionCore c = GetEntityCollectionCoreDisconnected(myCollection);
            foreach (IEntityCore myEntity in c)
            {
                CascadeDeleteInMemory(myEntity, myCollection, AlsoRemoveFromRemovedEntitiesTrackers);
            }
        }

        public static void CascadeDeleteInMemory(IEntityCore myRootEntity)
        {
            CascadeDeleteInMemory(myRootEntity, null);
        }
        public static void CascadeDeleteInMemory(IEntityCore myRootEntity, IEntityCollectionCore argParentEntityCollectionToRemoveFrom)
        {
            CascadeDeleteInMemory(myRootEntity, argParentEntityCollectionToRemoveFrom, false);
        }
        public static void CascadeDeleteInMemory(IEntityCore myRootEntity, IEntityCollectionCore argParentEntityCollectionToRemoveFrom, bool AlsoRemoveFromRemovedEntitiesTrackers)
        {
            // Only loaded children: with RequirePrefetch a self-servicing entity's children are
            // read from its loaded data, so no getter loads them from the database.
            Dictionary<IEntityRelation, IEntityCollectionCore> childRelations = GetChildEntities(myRootEntity, true, false);
            // Depth first: each non-empty child collection is cascaded before this entity leaves
            // its own parents, and that cascade recurses into grandchildren.
            foreach (IEntityRelation r in childRelations.Keys)
            {
                IEntityCollectionCore c = childRelations[r];
                if (c != null && c.Count > 0)
                {
                    CascadeDeleteInMemory(c, AlsoRemoveFromRemovedEntitiesTrackers);
                }
            }

            bool clearForeignKeys = true;
            // With FKs set to null, the entity leaves every loaded parent's collection. It is then
            // removed from the given collection and, if asked, from that collection's tracker.
            RemoveFromAllParents(myRootEntity, AlsoRemoveFromRemovedEntitiesTrackers, clearForeignKeys);
            if (argParentEntityCollectionToRemoveFrom != null)
            {
                CollectionHelper.Remove(argParentEntityCollectionToRemoveFrom, myRootEntity);
                IEntityCollectionCore removedEntitiesTracker = GetRemovedEntitiesTracker(argParentEntityCollectionToRemoveFrom);
                if (AlsoRemoveFromRemovedEntitiesTrackers && removedEntitiesTracker != null)
                {
                    CollectionHelper.Remove(removedEntitiesTracker, myRootEntity);
                }
            }
        }

        /// <summary>
        /// Reaches RemovedEntitiesTracker through the collection's style interface.
        /// </summary>
        public static IEntityCollectionCore GetRemovedEntitiesTracker(IEntityCollectionCore myCollection)
        {
            if (GetDataAccessType(myCollection) == DataAccessType.SelfServicing)
            {
                return ((IEntityCollection)myCollection).RemovedEntitiesTracker;
            }
            else
            {
                return ((IEntityCollection2)myCollection).RemovedEntitiesTracker;
            }
        }

        /// <summary>
        /// The tracker is cast to the collection's style, so a tracker of the other style throws
        /// InvalidCastException.
        /// </summary>
        public static void SetRemovedEntitiesTracker(IEntityCollectionCore myCollection, IEntityCollectionCore myRemovedEntitiesTracker)
        {
            if (GetDataAccessType(myCollection) == DataAccessType.SelfServicing)
            {
                ((IEntityCollection)myCollection).RemovedEntitiesTracker = (IEntityCollection)myRemovedEntitiesTracker;
            }
            else
            {
                ((IEntityCollection2)myCollection).RemovedEntitiesTracker = (IEntityCollection2)myRemovedEntitiesTracker;
            }
        }

        /// <summary>
        /// Only boxed int, short and long count. Byte, uint, ulong and decimal values return false,
        /// as does null.
        /// </summary>
        public static bool isInteger(object myValue)
        {
            return myValue is int || myValue is short || myValue is long;
        }

        /// <summary>
        /// Builds a lookup keyed by member name for relations that have a mapped field. A parent
        /// relation gives two entries: one under its mapped field name marked ByEntity, and one
        /// under its FK field name marked ByID. A child relation gives one entry with
        /// ParentChangedMethod left at 0, which is neither ByID nor ByEntity. Many-to-many
        /// relations are flagged isSibling. A repeated key makes Dictionary.Add throw
        /// ArgumentException.
        /// </summary>
        public static Dictionary<string, EntityRelationSummary> GetRelationSummaries(IEntityCore myEntity)
        {
            Dictionary<string, EntityRelationSummary> myReturnValue = new Dictionary<string, EntityRelationSummary>();
            RelationDirection thisRelationType;
            EntityRelationSummary thisSummary = null;
            foreach (IEntityRelation r in myEntity.GetAllRelations())
            {
                if (!string.IsNullOrEmpty(r.MappedFieldName))
                {
                    // With siblings not kept separate, the classification is only MyParent (1) or
                    // MyChild (2), matching RelationDirection's values.
                    thisRelationType = (RelationDirection)GetSimpleRelationType(r, false);
                    thisSummary = null;
                    switch (thisRelationType)
                    {
                        case RelationDirection.MyParent:
                            thisSummary = new EntityRelationSummary();
                            thisSummary.Relation = r;
                            thisSummary.RelationType = thisRelationType;
                            thisSummary.FieldName = r.MappedFieldName;
                            thisSummary.ParentChangedMethod = EntityDataSourceSpecification.ByEntity;
                            if (r.TypeOfRelation == RelationType.ManyToMany) thisSummary.isSibling = true;
                            myReturnValue.Add(thisSummary.FieldName, thisSummary);

                            IEntityFieldCore fk = GetForeignKeyField(r);

                            thisSummary = new EntityRelationSummary();
                            thisSummary.Relation = r;
                            thisSummary.RelationType = thisRelationType;
                            thisSummary.FieldName = fk.Name;
                            thisSummary.ParentChangedMethod = EntityDataSourceSpecification.ByID;
                            if (r.TypeOfRelation == RelationType.ManyToMany) thisSummary.isSibling = true;
                            myReturnValue.Add(thisSummary.FieldName, thisSummary);
                            break;
                        case RelationDirection.MyChild:
                            thisSummary = new EntityRelationSummary();
                            thisSummary.Relation = r;
                            thisSummary.RelationType = thisRelationType;
                            thisSummary.FieldName = r.MappedFieldName;
                            thisSummary.ParentChangedMethod = default(EntityDataSourceSpecification);
                            if (r.TypeOfRelation == RelationType.ManyToMany) thisSummary.isSibling = true;
                            myReturnValue.Add(thisSummary.FieldName, thisSummary);
                            break;
                    }

                }
            }
            return myReturnValue;
        }
        public static IList<IEntityCore> GetEntitiesInGraph(IEntityCore argEntity)
        {

            ObjectGraphUtils objectGraph = new ObjectGraphUtils();
            // ObjectGraphUtils lists the entities reachable from argEntity in topological order,
            // and the typed result is copied into a list of IEntityCore.
            if (LLBLGenCommon.GetDataAccessType<IEntityCore>(argEntity) == DataAccessType.Adapter)
            {
                IList<IEntity2> entities = objectGraph.ProduceTopologyOrderedList((IEntity2)argEntity);
                return CopyListOfEntityCore((IList)entities);
            }
            else
            {
                IList<IEntity> entities = objectGraph.ProduceTopologyOrderedList((IEntity)argEntity);
                return CopyListOfEntityCore((IList)entities);
            }

        }
        /// <summary>
        /// Merges the graphs of all entities in the collection in first-seen order, adding each
        /// entity once.
        /// </summary>
        public static IList<IEntityCore> GetEntitiesInGraph(IEntityCollectionCore argEntityCollection)
        {
            List<IEntityCore> returnEntities = new List<IEntityCore>();
            foreach (IEntityCore Entity in argEntityCollection)
            {
                IList<IEntityCore> entitiesFromEntity = GetEntitiesInGraph(Entity);
                foreach (IEntityCore eFE in entitiesFromEntity)
                {
                    if (!returnEntities.Contains(eFE)) returnEntities.Add(eFE);
                }
            }
            return returnEntities;
        }

        /// <summary>
        /// Accepts only a type name ending in Fields. CustomerFields in Data.HelperClasses looks up
        /// Data.EntityClasses.CustomerEntity in the same assembly. The lookup is case-sensitive,
        /// and a missing type throws.
        /// </summary>
        public static Type GetEntityType(Type HelperFieldsType)
        {
            if (!HelperFieldsType.Name.EndsWith("Fields"))
            {
                throw new ArgumentException("A HelperFields Type was not passed as an Argument! Instead this Type was passed: " + HelperFieldsType.Name);
            }
            string tempTypeName = HelperFieldsType.Name.Replace("Fields", "Entity");
            Type newType = HelperFieldsType.Assembly.GetType(HelperFieldsType.Namespace.Replace("HelperClasses", "EntityClasses." + tempTypeName));
            if (newType == null)
            {
                throw new Exception("Cannot find matching EntityType for HelperType: " + HelperFieldsType.Name + ". This may be caused by incorrect case-sensitive naming of the HelperClass!");
            }
            return newType;
        }

        public static Type GetEntityType(IEntityCollectionCore myCollection)
        {
            return GetEntityType(myCollection, null);
        }
        /// <summary>
        /// Resolves the type from the PK field of a throwaway entity made by the collection's
        /// factory, using that entity's namespace and assembly.
        /// </summary>
        public static Type GetEntityType(IEntityCollectionCore myCollection, IEntityCore AnyEntityInAssembly)
        {
            IEntityCore myEntity = CreateEntity(myCollection);
            IEntityFieldCore pk = GetPrimaryKeyField(myEntity);
            return GetEntityType(pk, myEntity);
        }
        /// <summary>
        /// With an entity type, its namespace has EntityClasses replaced by EntityClasses plus the
        /// field's containing object name. Without one, the field's own type's namespace has
        /// HelperClasses replaced the same way. Namespace Data.EntityClasses and containing object
        /// name N give Data.EntityClasses.N.
        /// </summary>
        public static Type GetEntityType(IFieldInfo myEntityField, Type AnyEntityInAssembly)
        {
            string ns = null;
            System.Reflection.Assembly asm = null;
            string classesFolder = null;

            if (AnyEntityInAssembly != null)
            {
                ns = AnyEntityInAssembly.Namespace;
                asm = AnyEntityInAssembly.Assembly;
                classesFolder = "EntityClasses";
            }
            else
            {
                ns = myEntityField.GetType().Namespace;
                asm = myEntityField.GetType().Assembly;
                classesFolder = "HelperClasses";
            }
            // A namespace from the ORM support library throws, so the field or entity passed must
            // come from the generated assembly. A name the assembly does not contain returns null.
            if (ns.Contains("ORMSupportClasses"))
            {
                throw new ArgumentException("Passed EntityField is from ORMSupportClasses, not your data project!  Please pass an Entity that is in the Assembly you are looking to use.");
            }
            return asm.GetType(ns.Replace(classesFolder, "EntityClasses." + myEntityField.ContainingObjectName));
        }

        public static Type GetEntityType(IFieldInfo myEntityField, IEntityCore AnyEntityInAssembly)
        {
            return GetEntityType(myEntityField, AnyEntityInAssembly.GetType());
        }

        /// <summary>
        /// The GetEntityClassType overloads give the same answers as the GetDataAccessType ones.
        /// This field overload adds a check by field interface and throws for a field of neither
        /// style.
        /// </summary>
        public static DataAccessType GetEntityClassType(IEntityFieldCore myField)
        {
            if (myField is IEntityField)
            {
                return DataAccessType.SelfServicing;
            }
            else if (myField is IEntityField2)
            {
                return DataAccessType.Adapter;
            }
            else
            {
                throw new ArgumentOutOfRangeException("myField", "Must be IEntityField or EntityField2!");
            }
        }
        public static DataAccessType GetEntityClassType(IEntityViewContainer myView)
        {
            if (myView.EntityView is IEntityView)
            {
                return DataAccessType.SelfServicing;
            }
            else if (myView.EntityView is IEntityView2)
            {
                return DataAccessType.Adapter;
            }
            else
            {
                throw new ArgumentOutOfRangeException("myView", "Must be EntityView or EntityView2!");
            }
        }
        public static DataAccessType GetEntityClassType(IUnitOfWorkContainer myUnitOfWork)
        {
            if (myUnitOfWork.UnitOfWork is UnitOfWork)
            {
                return DataAccessType.SelfServicing;
            }
            else if (myUnitOfWork.UnitOfWork is UnitOfWork2)
            {
                return DataAccessType.Adapter;
            }
            else
            {
                throw new ArgumentOutOfRangeException("myUnitOfWork", "Must be UnitOfWork or UnitOfWork2!");
            }
        }
        public static DataAccessType GetEntityClassType(IEntityCollectionCore myCollection)
        {
            if (myCollection is IEntityCollection) return DataAccessType.SelfServicing; else return DataAccessType.Adapter;
        }
        public static DataAccessType GetEntityClassType(Type TEntity)
        {
            IEntityCore myEntity = CreateEntity(TEntity);
            return GetEntityClassType<IEntityCore>(myEntity);
        }
        public static DataAccessType GetEntityClassType<TEntity>() where TEntity : IEntityCore
        {
            IEntityCore myEntity = CreateEntity<TEntity>();
            if (myEntity is IEntity) return DataAccessType.SelfServicing; else return DataAccessType.Adapter;
        }
        public static DataAccessType GetEntityClassType<TEntity>(TEntity myEntity) where TEntity : IEntityCore
        {
            if (myEntity is IEntity) return DataAccessType.SelfServicing; else return DataAccessType.Adapter;
        }

        public static Type GetHelperFieldsType(IEntityCore myEntity)
        {
            return GetHelperFieldsType(myEntity.GetType());
        }

        /// <summary>
        /// Maps a generated entity or relations class to its helper Fields class. CustomerEntity in
        /// Data.EntityClasses resolves to Data.HelperClasses.CustomerFields, and CustomerRelations
        /// in Data.RelationClasses resolves to the same helper name.
        /// </summary>
        public static Type GetHelperFieldsType(Type CallerType)
        {

            string callerTypeName = null;
            Type HelperFields = null;
            string ClassesFolder = null;

            // A name already ending in Fields is returned unchanged without any lookup.
            if (CallerType.Name.EndsWith("Fields"))
            {
                // We were passed a HelperFields!  Lucky Callers in the house!
                return CallerType;
            }
            else
            {
                if (CallerType.Name.EndsWith("Entity"))
                {
                    // We were passed an Entity!
                    callerTypeName = CallerType.Name.Replace("Entity", "Fields");
                    ClassesFolder = "EntityClasses";
                }
                else if (CallerType.Name.EndsWith("Relations"))
                {
                    // We were passed a Relations Class!
                    callerTypeName = CallerType.Name.Replace("Relations", "Fields");
                    ClassesFolder = "RelationClasses";
                }

                if (ClassesFolder != null)
                {
                    HelperFields = CallerType.Assembly.GetType(CallerType.Namespace.Replace(ClassesFolder, "HelperClasses." + callerTypeName));
                }
                // Reached for a name with no known suffix, which leaves the folder null, as well
                // as for a lookup that finds nothing.
                if (HelperFields == null)
                {
                    throw new Exception("Cannot find matching HelperType for Type : " + CallerType.Name + ". This may be caused by incorrect case-sensitive naming of the HelperClass!");
                }
                return HelperFields;

            }

        }

        /// <summary>
        /// Picks the predicate constructor by field style; the adapter form is given a null
        /// persistence info.
        /// </summary>
        public static IPredicate GetCompareValuePredicate(IEntityFieldCore myField, ComparisonOperator myComparison, object myValue)
        {
            if (GetEntityClassType(myField) == DataAccessType.SelfServicing)
            {
                return new FieldCompareValuePredicate((IEntityField)myField, myComparison, myValue);
            }
            else
            {
                return new FieldCompareValuePredicate((IEntityField2)myField, (IFieldPersistenceInfo)null, myComparison, myValue);
            }
        }
        /// <summary>
        /// Creates a Predicate that will filter entities that match a certain Primary Key from a view or entity collection.  Applies a Blacklist filter (excluding what matches).
        /// </summary>
        public static PredicateExpression CreateEntityFilter<TEntity>(TEntity myEntity) where TEntity : IEntityCore
        {
            return CreateEntityFilter<TEntity>(myEntity, FilterListType.Blacklist);
        }

        /// <summary>
        /// Creates a Predicate that will filter entities that match a certain Primary Key from a view or entity collection.
        /// </summary>
        /// <param name="myFilterType">Whether to Exclude (Blacklist) or Include (Whitelist) the Entity.</param>
        public static PredicateExpression CreateEntityFilter<TEntity>(TEntity myEntity, FilterListType myFilterType) where TEntity : IEntityCore
        {
            return CreateEntityFilter<TEntity>(myEntity, myFilterType, CloneMatchLevel.AnyMatch);
        }

        /// <summary>
        /// Creates a Predicate that will filter entities that match a certain Primary Key from a view or entity collection.
        /// </summary>
        /// <param name="myFilterType">Whether to Exclude (Blacklist) or Include (Whitelist) the Entity.</param>
        /// <param name="myCloneMatchLevel">The storage schema to use to find matches.</param>
        public static PredicateExpression CreateEntityFilter<TEntity>(TEntity myEntity, FilterListType myFilterType, CloneMatchLevel myCloneMatchLevel) where TEntity : IEntityCore
        {
            // A single entity is wrapped in a one-item list, so both forms share the list path.
            return CreateEntityFilter<TEntity>(new List<TEntity> { myEntity }, myFilterType, myCloneMatchLevel);
        }

        /// <summary>
        /// Creates a Predicate that will filter entities that match a certain Primary Key from a view or entity collection.  Applies a Blacklist filter (excluding what matches).
        /// </summary>
        public static PredicateExpression CreateEntityFilter<TEntity>(List<TEntity> myEntities) where TEntity : IEntityCore
        {
            return CreateEntityFilter<TEntity>(myEntities, FilterListType.Blacklist);
        }

        /// <summary>
        /// Creates a Predicate that will filter entities that match a certain Primary Key from a view or entity collection.
        /// </summary>
        /// <param name="myFilterType">Whether to Exclude (Blacklist) or Include (Whitelist) the Entities.</param>
        public static PredicateExpression CreateEntityFilter<TEntity>(List<TEntity> myEntities, FilterListType myFilterType) where TEntity : IEntityCore
        {
            return CreateEntityFilter<TEntity>(myEntities, myFilterType, CloneMatchLevel.AnyMatch);
        }

        /// <summary>
        /// Creates a Predicate that will filter entities that match a certain Primary Key from a view or entity collection.
        /// </summary>
        /// <param name="myFilterType">Whether to Exclude (Blacklist) or Include (Whitelist) the Entities.</param>
        /// <param name="myCloneMatchLevel">The storage schema to use to find matches.</param>
        public static PredicateExpression CreateEntityFilter<TEntity>(List<TEntity> myEntities, FilterListType myFilterType, CloneMatchLevel myCloneMatchLevel) where TEntity : IEntityCore
        {
            // The manager keeps the list and options, and DelegatePredicate calls its
            // DelegateFilter for each entity the expression is applied to, so matching runs in
            // memory.
            EntityFilterManager<TEntity> manager = new EntityFilterManager<TEntity>(myEntities, myFilterType, myCloneMatchLevel);
            DelegatePredicate skipListDelegate = new DelegatePredicate(new DelegatePredicateCallback(manager.DelegateFilter));
            return new PredicateExpression(skipListDelegate);
        }

        /// <summary>
        /// Holds the entity list, the list type and the match level for one filter, and tests each
        /// candidate by looking it up in the list with GetEntityInCollection.
        /// </summary>
        private class EntityFilterManager<TEntity> where TEntity : IEntityCore
        {
            private IList<TEntity> myEntitiesToFilter;
            private FilterListType myFilterType;
            private CloneMatchLevel myCloneMatchLevel;

            public EntityFilterManager(IList<TEntity> argEntitiesToFilter)
                : this(argEntitiesToFilter, FilterListType.Blacklist)
            {
            }
            public EntityFilterManager(IList<TEntity> argEntitiesToFilter, FilterListType argFilterType)
                : this(argEntitiesToFilter, argFilterType, CloneMatchLevel.AnyMatch)
            {
            }
            public EntityFilterManager(IList<TEntity> argEntitiesToFilter, FilterListType argFilterType, CloneMatchLevel argCloneMatchLevel)
            {
                myEntitiesToFilter = argEntitiesToFilter;
                myFilterType = argFilterType;
                myCloneMatchLevel = argCloneMatchLevel;
            }

            public bool DelegateFilter(IEntityCore myEntityInQuestion)
            {
                // Entry point for the callback, which passes IEntityCore. The cast to TEntity
                // throws for an entity of another type.
                return DelegateFilter((TEntity)myEntityInQuestion);
            }
            /// <summary>
            /// Blacklist keeps candidates with no match in the list, and Whitelist keeps only those
            /// with one. Under AnyMatch, a list holding two other instances with the candidate's PK
            /// makes the lookup throw.
            /// </summary>
            public bool DelegateFilter(TEntity myEntityInQuestion)
            {
                IEntityCore thisMatch = LLBLGenCommon.GetEntityInCollection((IList)myEntitiesToFilter, myEntityInQuestion, myCloneMatchLevel);

                switch (myFilterType)
                {
                    case FilterListType.Blacklist:
                        return thisMatch == null;
                    case FilterListType.Whitelist:
                        return thisMatch != null;
                    default:
                        throw new Exception("Invalid Filter List Type");
                }
            }
        }

        /// <summary>
        /// Cache from entity type to the mapped field name of its audit relation.
        /// CreateAuditCoreEntity fills it and locks on it for every access.
        /// </summary>
        private static Dictionary<Type, string> myAuditCoreEntityTypes = new Dictionary<Type, string>();

        /// <summary>
        /// Numbered from 1, so default(DataAccessType), which is 0, is not a member.
        /// </summary>
        public enum DataAccessType : int
        {
            SelfServicing = 1,
            Adapter = 2
        }

        public enum RelatedRelationType : int
        {
            RelatedEntity = 1,
            RelatedCollection = 2
        }
        /// <summary>
        /// When returning bools of evaluated entities - how to test to see if they match.  Use Binary flagging to test more than one type!
        /// </summary>
        [Flags]
        public enum CloneMatchLevel : int
        {
            /// <summary>
            /// AnyMatch has its own bit, 4, rather than being the union 1 | 2 | 8 = 11.
            /// GetEntityInCollection treats bit 4 as turning on all three checks.
            /// </summary>
            SameInstanceOnly = 8,
            ClonedObjectID = 1,
            SamePrimaryKey = 2,
            AnyMatch = 4
        }

        public enum EntityFieldMatchLevel : int
        {
            /// <summary>
            /// Levels used by FieldsMatch. CurrentValuesOnly compares basic metadata and current
            /// values, CurrentAndDBValues adds DB values, AllExceptValues compares full metadata
            /// but no values, and All compares everything.
            /// </summary>
            CurrentValuesOnly,
            CurrentAndDBValues,
            AllExceptValues,
            All
        }

        /// <summary>
        /// How an Entity is provided that a CommandCore should perform its Actions on
        /// </summary>
        public enum EntityDataSourceSpecification : int
        {
            ByID = 1,
            ByEntity = 2
        }

        /// <summary>
        /// How an Object is provided that a CommandCore should perform its Actions on
        /// </summary>
        public enum ObjectDataSourceSpecification : int
        {
            ByID = 1,
            ByObject = 2
        }

        public enum SimpleAccessControlType : int
        {
            Allow = 1,
            Deny = 2
        }

        public enum SimpleAddRemoveType : int
        {
            Add = 1,
            Remove = 2
        }

        public enum SimpleSelectType : int
        {
            Single = 1,
            Multiple = 2
        }

        /// <summary>
        /// GetSimpleRelationType yields MySibling only when siblings are kept separate. Its values
        /// 1 and 2 match RelationDirection's.
        /// </summary>
        public enum SimpleRelationType : int
        {
            MyParent = 1,
            MyChild = 2,
            MySibling = 3
        }

        public enum RelationDirection : int
        {
            /// <summary>
            /// Values equal SimpleRelationType's, which lets the code cast between the two; 0 is
            /// used as no filter.
            /// </summary>
            MyParent = 1,
            MyChild = 2
        }

        public enum RecursiveIsDirtyMode : int
        {
            /// <summary>
            /// EntireGraph is 0, so it is also the default value.
            /// </summary>
            EntireGraph = 0
        }

        public enum FilterListType : int
        {
            Blacklist = 1, // excludes items passed in to filter processes
            Whitelist = 2 // includes only items passed in to filter processes
        }

        /// <summary>
        /// ChildrenAndSiblings is 3, equal to Children | Siblings.
        /// </summary>
        public enum ObserverListenLevel : int
        {
            None = 0,
            Children = 1,
            Siblings = 2,
            ChildrenAndSiblings = 3
        }
    }
}
