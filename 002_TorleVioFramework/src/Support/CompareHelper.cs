using System;

namespace TorleVio.Framework.Support {
    /// <summary>
    /// Utility class to aid in comparison,
    /// such as comparing objects, arrays, and object arrays.
    /// </summary>
    public class CompareHelper {
        #region Public Static Methods
        /// <summary>
        /// Determines whether the specified objects are equal.
        /// If the objects are Arrays then quivalency will iterated through each element in the collection.  
        /// All nested equality checks will be invoked in the same manner.
        /// </summary>
        /// <param name="Object1"></param>
        /// <param name="Object2"></param>
        /// <returns></returns>
        public static bool ObjectEquals(Object Object1, Object Object2) {
            var obj1Null = Object1 == null;
            var obj2Null = Object2 == null;
            if (obj1Null && obj2Null)
                return true;
            if (obj1Null && !obj2Null || !obj1Null && obj2Null)
                return false;
            // Both must be arrays to be compared item by item; an array and a non-array go to
            // Object.Equals, which finds them unequal.
            if (typeof(Array).IsAssignableFrom(Object1.GetType()) && Object2 is Array) {
                var array1 = (Array)Object1;
                var array2 = (Array)Object2;
                // Arrays are compared item by item, so two distinct arrays with equal contents
                // count as equal.
                if (!ArraysEqual(array1, array2))
                    return false;
            } else {
                // For non-arrays this defers to the runtime type's Equals override, so reference
                // types without one compare by identity.
                if (!Object.Equals(Object1, Object2))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Determines whether two arrays are equal, and assumes each item is of an object or value type.
        /// Strings are NOT ARRAYS!
        /// </summary>
        /// <param name="Array1"></param>
        /// <param name="Array2"></param>
        /// <returns></returns>
        public static bool ArraysEqual(Array array1, Array array2) {
            // Both arrays must be non-null here; a null throws NullReferenceException because
            // ObjectEquals is not involved.
            if (array1.Length != array2.Length)
                return false;
            for (var i = 0; i < array1.Length; i++) {
                var item1 = array1.GetValue(i);
                var item2 = array2.GetValue(i);
                // ObjectEquals, so nested arrays are compared item by item too.
                if (!ObjectEquals(item1, item2))
                    return false;
            }
            return true;
        }
        #endregion
    }
}
