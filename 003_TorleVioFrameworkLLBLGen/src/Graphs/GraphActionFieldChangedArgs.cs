/*
 * Immutable event data describing one field change on a graph-managed entity: the field's name and
 * index, the new and old values, and whether it is a database field. The entity is also exposed
 * through IEntityGraphAction.AppliesToEntity.
 */
using System;
using TorleVio.Framework.LLBLGen.Graph;

namespace TorleVio.Framework.LLBLGen.Graphs
{
    public class GraphActionFieldChangedArgs : EventArgs, IEntityGraphAction
    {
        public IGraphManagedEntity Entity { get; private set;}
        public string FieldName { get; private set; }
        public int FieldIndex { get; private set; }
        public object NewValue { get; private set; }
        public object OldValue { get; private set; }
        public bool IsDatabaseField { get; private set; }
        /// <summary>
        /// Chains to the full constructor with true, so a change built without the flag is always
        /// recorded as a database field.
        /// </summary>
        public GraphActionFieldChangedArgs(IGraphManagedEntity argEntity, string argFieldName, int argFieldIndex,
            object argNewValue, object argOldValue)
            : this(argEntity, argFieldName, argFieldIndex, argNewValue, argOldValue, true) { }

        public GraphActionFieldChangedArgs(IGraphManagedEntity argEntity, string argFieldName, int argFieldIndex, 
            object argNewValue, object argOldValue, bool argIsDatabaseField)
        {
            Entity = argEntity;
            NewValue = argNewValue;
            OldValue = argOldValue;
            FieldName = argFieldName;
            FieldIndex = argFieldIndex;
            IsDatabaseField = argIsDatabaseField;
        }

        /// <summary>
        /// Explicit implementation, reachable only through an IEntityGraphAction reference, and it
        /// returns the same object as Entity.
        /// </summary>
        IGraphManagedEntity IEntityGraphAction.AppliesToEntity
        {
            get { return Entity; }
        }
    }
}
