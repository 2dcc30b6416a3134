using System;

namespace TorleVio.Framework.LLBLGen.Graphs
{
    /// <summary>
    /// A Method To Handle A Change Of A Graph History Action
    /// </summary>
    public delegate void GraphHistoryActionChangedHandler(object sender, GraphHistoryActionChangedArgs e);
    /// <summary>
    /// Handlers for graph history events, each with its own argument type.
    /// </summary>
    public delegate void GraphHistoryRolledBackChangedHandler(object sender, GraphHistoryRolledBackChangedArgs e);
    public delegate void GraphHistoryVersionChangedHandler(object sender, GraphHistoryVersionChangedArgs e);
}
