/*
 * Collects the EntityProperty objects that describe an entity's calculated fields, either added
 * one at a time by callers or found automatically at construction. Automatic discovery asks
 * LLBLGenCommon for the entity's helper-fields type and creates an instance of it. It reads every
 * readable IEntityFieldCore value from that instance by reflection and keeps those that are
 * EntityProperty. If none turn up, it throws. CalculatedFields hands out the backing list itself,
 * so Add, AddPersistent and any edits made through that property all change the same list.
 */
using System;
using System.Collections.Generic;
using TorleVio.Framework.Support.Refection;
using SD.LLBLGen.Pro.ORMSupportClasses;

namespace TorleVio.Framework.LLBLGen
{
    public class CalculatedFieldsContainer< TEntity > : ICalculatedFieldsContainer
        where TEntity : IEntityCore, ICalculatedFields
    {
        #region Fields

        private List<EntityProperty> myCalculatedFields = new List<EntityProperty>(); 

        private TEntity myEntity;

        #endregion

        #region Constructors
        /// <summary>
        /// Auto-add is the default, so this overload throws when the entity has no discoverable
        /// calculated fields.
        /// </summary>
        public CalculatedFieldsContainer(TEntity argEntity)
            : this(argEntity, true)
        {

            
        }

        public CalculatedFieldsContainer(TEntity argEntity, bool argAutoAdd)
        {

            myEntity = argEntity;
            // With argAutoAdd false the list starts empty and is filled only through Add or
            // AddPersistent.
            if (argAutoAdd)
                AutoAdd();


        }
        #endregion

        #region Public Methods

        public void Add(EntityProperty argCalculatedField)
        {

            myCalculatedFields.Add(argCalculatedField);


        }

        /// <summary>
        /// Appends to the same list as Add; the two methods behave identically in this class.
        /// </summary>
        public void AddPersistent(EntityProperty argCalculatedField)
        {

            myCalculatedFields.Add(argCalculatedField);


        }

        #endregion

        #region Public properties

        public IList<EntityProperty> CalculatedFields
        {

            get { return myCalculatedFields; }


        }

        #endregion

        #region Private Methods

        private void AutoAdd()
        {


            Type myHelperFieldsType = LLBLGenCommon.GetHelperFieldsType( myEntity );

            // Activator.CreateInstance needs a public parameterless constructor on the
            // helper-fields type, otherwise it throws.
            object myNewHelperFields = Activator.CreateInstance(myHelperFieldsType);
            Dictionary<string, IEntityFieldCore> myPropertiesAndFields = ReflectionHelper.GetAllReadableValues<IEntityFieldCore>(myNewHelperFields);

            foreach (IEntityFieldCore myPropertyOrField in myPropertiesAndFields.Values)
            {

                // Values that are plain entity fields rather than EntityProperty are skipped.
                if (myPropertyOrField is EntityProperty) myCalculatedFields.Add(myPropertyOrField as EntityProperty);

            }

            // An empty result is treated as a setup error, so construction fails instead of
            // yielding an empty container.
            if (myCalculatedFields.Count == 0)
            {

                Type myRealEntityType = myEntity.GetType();
                throw new Exception(myRealEntityType.Name + "'s ICalculatedFields.CalculatedFields list is empty!  Did you forget to call:  LLBLGenCommon.HelperClasses.AutomaticallyCreateCalculatedFields() in the Shared Constructor of this Entity's HelperFields class?  Or do you not have any calculated fields?");

            }


        }
        #endregion
    }
}
