/*
 * Moves an entity up or down in an EntityViewContainer by swapping its numeric sort-order value
 * with its neighbour's. Before each swap, every entity in the view is renumbered consecutively
 * from SortOrderStartNumber. The sort field comes from LLBLGenCommon.GetISortableField for
 * TEntity, and values are written in that field's own numeric type. Subclasses can override how
 * indexes map to entities and react in OnEntityMoved.
 */
using System;
using SD.LLBLGen.Pro.ORMSupportClasses;
using TorleVio.Framework.LLBLGen.Containers;

namespace TorleVio.Framework.LLBLGen.UnOrganized
{
    public class SortableManager<TEntity>
        where TEntity : class, IEntityCore, ISortable
    {
        private EntityViewContainer<TEntity> myEntityView = null;
        public EntityViewContainer<TEntity> EntityView
        {
            get { return myEntityView; }
        }
        /// <summary>
        /// First value written by ReNumberSortables; with 1, three entities get 1, 2 and 3.
        /// </summary>
        public int SortOrderStartNumber = 0;
        public SortableManager(EntityViewContainer<TEntity> argEntityView)
        {
            myEntityView = argEntityView;
            // Rejects sort fields that are not int, short, long, double or float before any entity
            // is touched.
            VerifySortFieldDataType();
            if (myEntityView == null) throw new ArgumentException("EntityView cannot be null!");
        }
        public SortableManager(CollectionCore<TEntity> argCollection)
        {
            myEntityView = new EntityViewContainer<TEntity>(argCollection);
        }
        protected virtual int GetIndexOfEntity(TEntity myEntity)
        {
            return myEntityView.IndexOf(myEntity);
        }
        protected virtual TEntity GetEntityByIndex(int myIndex)
        {
            return EntityView.Item(myIndex);
        }
        /// <summary>
        /// Called after both sort values are set; the base does nothing.
        /// </summary>
        protected virtual void OnEntityMoved(TEntity myEntity)
        {

        }
        public virtual void MoveUp(TEntity myEntity)
        {
            if (myEntity == null) return;
            int i = GetIndexOfEntity(myEntity);
            if (i == 0) return;
            TEntity prevEntity = GetEntityByIndex(i - 1);
            // Renumbering first makes the values distinct. With orders 5, 5, 9 and start 0, the
            // view becomes 0, 1, 2, and moving the third entity up gives it 1 and the second 2.
            // Swapping the raw 5 and 5 would change nothing.
            ReNumberSortables();
            int tempOrderNumber = GetSortOrder(myEntity);
            int prevOrderNumber = GetSortOrder(prevEntity);
            SetSortOrder(myEntity, prevOrderNumber);
            SetSortOrder(prevEntity, tempOrderNumber);
            OnEntityMoved(myEntity);
        }
        public virtual void MoveDown(TEntity myEntity)
        {
            if (myEntity == null) return;
            int i = GetIndexOfEntity(myEntity);
            // The last entity cannot move down; an entity not in the view (index -1) stays as well.
            if (i < 0 || i == EntityView.Count - 1) return;
            TEntity nextEntity = GetEntityByIndex(i + 1);
            ReNumberSortables();
            int tempOrderNumber = GetSortOrder(myEntity);
            int nextOrderNumber = GetSortOrder(nextEntity);
            SetSortOrder(myEntity, nextOrderNumber);
            SetSortOrder(nextEntity, tempOrderNumber);
            OnEntityMoved(myEntity);
        }
        /// <summary>
        /// Walks the view in the order it presents, so the numbering follows that order.
        /// </summary>
        public void ReNumberSortables()
        {
            int i = SortOrderStartNumber;
            foreach (TEntity myEntity in EntityView)
            {
                SetSortOrder(myEntity, i);
                i++;
            }
        }
        /// <summary>
        /// Looked up on every access. Its name is used when writing, its index when reading and its
        /// type when converting.
        /// </summary>
        private IEntityFieldCore SortField
        {
            get { return LLBLGenCommon.GetISortableField<TEntity>(); }
        }
        private void SetSortOrder(TEntity myEntity, int value)
        {
            myEntity.SetNewFieldValue(SortField.Name, ConvertToSortFieldType(value));
        }
        private object ConvertToSortFieldType(int myValue)
        {
            // ReferenceEquals works because each runtime type has one Type object. For example, a
            // short field given 3 receives a boxed (short)3 matching the field type. Any other
            // type, such as decimal, throws.
            if (ReferenceEquals(SortField.DataType, typeof(int))) return myValue;
            else if (ReferenceEquals(SortField.DataType, typeof(Int16))) return (short)myValue;
            else if (ReferenceEquals(SortField.DataType, typeof(short))) return (short)myValue;
            else if (ReferenceEquals(SortField.DataType, typeof(Int32))) return myValue;
            else if (ReferenceEquals(SortField.DataType, typeof(long))) return (long)myValue;
            else if (ReferenceEquals(SortField.DataType, typeof(double))) return (double)myValue;
            else if (ReferenceEquals(SortField.DataType, typeof(float))) return (float)myValue;
            else throw new Exception("SortOrder's DataType not supported! (" + SortField.DataType.Name + ")");
        }
        private int GetSortOrder(TEntity myEntity)
        {
            IEntityFieldCore sortField = myEntity.Fields[SortField.FieldIndex];
            // A null sort value reads as 0, so several unset entities compare equal until
            // renumbered.
            if (sortField.CurrentValue == null)
            {
                return 0;
            }
            else
            {
                return Convert.ToInt32(sortField.CurrentValue);
            }
        }
        private void VerifySortFieldDataType()
        {
            Type fieldType = Helpers.FieldsHelper.ActualDotNetType(SortField);
            if (ReferenceEquals(fieldType, typeof(int)) |
            ReferenceEquals(fieldType, typeof(Int32)) |
            ReferenceEquals(fieldType, typeof(Int16)) |
            ReferenceEquals(fieldType, typeof(int)) |
            ReferenceEquals(fieldType, typeof(Int64)) |
            ReferenceEquals(fieldType, typeof(Int64)) |
            ReferenceEquals(fieldType, typeof(double)) |
            ReferenceEquals(fieldType, typeof(float)))
            {
                return;
            }
            throw new Exception("ISortable.SortOrder EntityField must be a number field!");
        }
    }
}
