/*
 * Pairs a left and a right Mapping, each built from a property name and optionally a read-only
 * flag. For a given sync direction, it picks which side is the source and which is the
 * destination.
 */
namespace TorleVio.Framework.Support.Sync
{
    public class MappingComparisonLine
    {
        public MappingComparisonLine(string leftPropertyName, string rightPropertyName)
        {
            LeftMapping = new Mapping(leftPropertyName);
            RightMapping = new Mapping(rightPropertyName);
        }

        public MappingComparisonLine(string leftPropertyName, bool leftReadOnly, string rightPropertyName, bool rightReadOnly)
        {
            LeftMapping = new Mapping(leftPropertyName,leftReadOnly);
            RightMapping = new Mapping(rightPropertyName,rightReadOnly);
        }

        public Mapping LeftMapping { get; set; }

        public Mapping RightMapping { get; set; }

        /// <summary>
        /// Only LeftToRight selects the left side; any other direction value makes the right side
        /// the source.
        /// </summary>
        public Mapping GetSourceMapping(MappingBase.SyncDirection direction)
        {
            if (direction == MappingBase.SyncDirection.LeftToRight)
                return LeftMapping;
            return RightMapping;
        }

        /// <summary>
        /// For the same direction, this always returns the side that GetSourceMapping does not.
        /// </summary>
        public Mapping GetDestinationMapping(MappingBase.SyncDirection direction)
        {
            if (direction == MappingBase.SyncDirection.LeftToRight)
                return RightMapping;
            return LeftMapping;
       }
    }
}
