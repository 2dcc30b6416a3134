/*
 * Event arguments that carry one MappingComparisonLine, which is set at construction and cannot be
 * set publicly afterwards.
 */
using System;

namespace TorleVio.Framework.Support.Sync
{
    public class ObjectMappingsArgs : EventArgs
    {
       public MappingComparisonLine ComparisonLine { get; private set; }
        public ObjectMappingsArgs(MappingComparisonLine comparisonLine)
        {
            ComparisonLine = comparisonLine;
        }
    }
}
