using System;
using System.Collections.Generic;

namespace DynamicDummyObjects
{
    /// <summary>
    /// The ObticsEntityComparer class is responsible for comparing Entity instances in dictionaries and all other forms of collections
    /// Because Entity override both GetHashCode() and Equals() methods, extra options may need to be used when comparing memory locations is required 
    /// </summary>
    public class ObticsEntityComparer: System.Collections.IEqualityComparer
    {
        #region IEqualityComparer Members

        /// <summary>
        /// The Equals() calls ReferenceEquals to perform an actual comparison of the memory address 
        /// </summary>
        public bool Equals(object x, object y)
        {
            System.Diagnostics.Debug.WriteLine("Obtics Entity Comparer.Equals() executed");
            // Compares by identity on purpose, because entity Equals is overridden and two
            // distinct instances could otherwise be treated as one key.
            return Object.ReferenceEquals(x, y);  
        }

        /// <summary>
        /// The GetHashCode() should generate a unique integer value that identifies each individual instance of an Entity, this implementation uses the Guid UniqueInstanceID property
        /// to generate a unique hashcode
        /// </summary>
        public int GetHashCode(object obj)
        {
            System.Diagnostics.Debug.WriteLine("Obtics Entity Comparer.GetHashCode() executed");
            // Throws NullReferenceException for null or for objects that do not implement
            // ICalculableEntity.
            var guid = (obj as ICalculableEntity).UniqueInstanceID;
            byte[] bytes = guid.ToByteArray();
            // Uses only the first four bytes of the Guid, so different instances may collide;
            // Equals still tells them apart by reference.
            return BitConverter.ToInt32(bytes, 0); 
        }

        #endregion
    }
}
