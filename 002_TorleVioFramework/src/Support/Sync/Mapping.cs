/*
 * Holds a property name together with a read-only flag. Both stay settable after construction.
 */
namespace TorleVio.Framework.Support.Sync
{
    public class Mapping
    {
        public  Mapping(string propertyName, bool readOnly)
        {
            PropertyName = propertyName;
            ReadOnly = readOnly;
        }

        /// <summary>
        /// Shorthand for a writable mapping, the same as passing false for readOnly.
        /// </summary>
        public Mapping(string propertyName)
        {
            PropertyName = propertyName;
            ReadOnly = false;
        }

        public string PropertyName { get; set; }
        public bool ReadOnly { get; set; }
    }
}
