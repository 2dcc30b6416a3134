namespace TorleVio.Framework.LLBLGen.Graphs
{
    /// <summary>
    /// When Making Additions Or Deletions Should We Merge Data With What Exists In Database
    /// </summary>
    public enum GraphMergeType
    {
        /// <summary>
        /// Take Data From Client And Patch Database So It's The Same
        /// Use This When You Want To Control When Things Are Updated.
        /// </summary>
        MergeDifferences = 1,
        /// <summary>
        /// Get Existing From Database And Making Additions Or Deletions 
        /// / Merges Data From Database With What Client Knows About
        /// Use This When You want To Refresh Current Graph Without Applying Old Additions / Deletions
        /// </summary>
        MergePoint = 2
    }

}
