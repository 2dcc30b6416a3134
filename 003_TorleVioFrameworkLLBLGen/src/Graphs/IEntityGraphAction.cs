using System;
using TorleVio.Framework.LLBLGen.Graph;

namespace TorleVio.Framework.LLBLGen.Graphs
{
    /// <summary>
    /// An Action For An Individual Entity
    /// </summary>
    public interface IEntityGraphAction
    {

        /// <summary>
        /// Gets the entity the action applies to.
        /// </summary>
        /// <value>The entity the action applies to.</value>
        IGraphManagedEntity AppliesToEntity { get; }
    }
}
