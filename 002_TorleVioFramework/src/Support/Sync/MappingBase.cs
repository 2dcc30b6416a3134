using System;
using System.Collections.Generic;
using System.Reflection;

namespace TorleVio.Framework.Support.Sync
{
    /// <summary>
    /// Copies property values between two objects along a list of mapping lines.
    /// </summary>
    public class MappingBase
    {
        public enum SyncDirection
        {
            LeftToRight,
            RightToLeft
        }

        public MappingBase()
        {
            Mappings = new List<MappingComparisonLine>();
        }

        public object Left { get; set; }
        public object Right { get; set; }
        public List<MappingComparisonLine> Mappings { get; private set; }

        /// <summary>Raised after a line's value has been copied.</summary>
        public event EventHandler<ObjectMappingsArgs> MappingSynced;
        /// <summary>Raised when a line is skipped because its destination is read-only.</summary>
        public event EventHandler<MappingArgs> MappingSkipped;

        /// <summary>
        /// Adds a line for each public, non-indexed instance property that both sides share by
        /// name; a side without a public setter is read-only.
        /// </summary>
        public void AutoAddMappings()
        {
            Type rightType = Right.GetType();
            foreach (PropertyInfo leftProperty in Left.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (leftProperty.GetIndexParameters().Length > 0)
                    continue;
                PropertyInfo rightProperty = rightType.GetProperty(leftProperty.Name, BindingFlags.Public | BindingFlags.Instance);
                if (rightProperty != null && rightProperty.GetIndexParameters().Length == 0)
                    Mappings.Add(new MappingComparisonLine(leftProperty.Name, leftProperty.GetSetMethod() == null, rightProperty.Name, rightProperty.GetSetMethod() == null));
            }
        }

        public void Sync(SyncDirection direction)
        {
            object source = direction == SyncDirection.LeftToRight ? Left : Right;
            object destination = direction == SyncDirection.LeftToRight ? Right : Left;
            foreach (MappingComparisonLine line in Mappings)
            {
                Mapping destinationMapping = line.GetDestinationMapping(direction);
                if (destinationMapping.ReadOnly)
                {
                    if (MappingSkipped != null)
                        MappingSkipped(this, new MappingArgs(string.Format("{0} is read-only and was not synced", destinationMapping.PropertyName)));
                    continue;
                }
                object value = new ReflectionArguments(source, null, line.GetSourceMapping(direction).PropertyName, null).ExtractPropertyValue();
                new ReflectionArguments(destination, null, destinationMapping.PropertyName, value).Flatten();
                if (MappingSynced != null)
                    MappingSynced(this, new ObjectMappingsArgs(line));
            }
        }
    }
}
