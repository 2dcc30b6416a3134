using System;
using System.Collections;
using System.Collections.Generic;

using SD.LLBLGen.Pro.ORMSupportClasses;

namespace TorleVio.Framework.LLBLGen.Graph.NestedRelations
{
    /// <summary>
    /// Provides runtime descriptions of navigable subpaths
    /// </summary>
    /// <typeparam name="TNested"></typeparam>
    public abstract class NestedRelationsBase<TNested>
        : INestedRelations
        , IEnumerable<TNested>
        where TNested : NestedRelationBase
    {
        /// <summary>
        /// Ordered in the order of Add calls, and enumeration follows that order.
        /// </summary>
        List<TNested> Relations = new List<TNested>();

        /// <summary>
        /// Create a new instance of NestedRelationsBase
        /// </summary>
        protected NestedRelationsBase()
        {
 
        }

        /// <summary>
        /// Add a relation for inclusion in the actions
        /// </summary>
        /// <param name="relationToAdd">Relation to include</param>
        /// <returns>The nested relation instance for maintenance or additional actions</returns>
        protected virtual TNested Add(IEntityRelation relationToAdd)
        {
            // TNested needs a public parameterless constructor, or CreateInstance throws at
            // runtime.
            TNested result = Activator.CreateInstance<TNested>();
            ((INestedRelationInternal)result).Relation = relationToAdd;
            ((INestedRelationInternal)result).SubPath = (INestedRelations)Activator.CreateInstance(this.GetType());
            this.Relations.Add(result);
            return result;
        }

        /// <summary>
        /// Count of Relations
        /// </summary>
        public int Count { get { return this.Relations.Count; } }

        #region IEnumerable members
        /// <summary>
        /// Both enumerators iterate the live list, so an Add during enumeration makes the
        /// enumerator throw.
        /// </summary>
        IEnumerator<TNested> IEnumerable<TNested>.GetEnumerator()
        {
            return this.Relations.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.Relations.GetEnumerator();
        }

        #endregion
    }
}
