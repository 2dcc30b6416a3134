using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace TorleVio.Framework.Support.Serialization
{
    public static class CloneHelper
    {
        /// <summary>
        /// Deep copy through a binary round trip; the object graph must be serializable.
        /// </summary>
        public static object CloneObjectBinary(object original)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                BinaryFormatter binaryFormatter = new BinaryFormatter(null, new StreamingContext(StreamingContextStates.Clone));
                binaryFormatter.Serialize(ms, original);
                ms.Seek(0, SeekOrigin.Begin);
                return binaryFormatter.Deserialize(ms);
            }
        }
    }
}
