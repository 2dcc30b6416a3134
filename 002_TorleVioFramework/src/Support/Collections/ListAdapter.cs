using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace TorleVio.Framework.Support.Collections
{
    /// <summary>
    /// Adapter to convert from a non-generic list (*ValList) to a generic list.
    /// 
    /// Addresses scenarios when a method returns *ValList,
    /// and we wish to copy or modify the contents in a generic list.
    /// </summary>
    /// <typeparam name="TReturn"></typeparam>
    public class ListAdapter<TReturn> : IEnumerable<TReturn>
    {
        /// <summary>
        /// Converts a non-generic list to a generic list
        /// </summary>
        /// <param name="toConvert"></param>
        /// <returns></returns>
        public static List<TReturn> Convert(IList toConvert)
        {
            // The copy is made eagerly, so later changes to the source list are not reflected in
            // the result.
            return new ListAdapter<TReturn>(toConvert).ToList();
        }
        /// <summary>
        /// Listing for the native list (probably a *Vallist)
        /// </summary>
        private IList nativeList;
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="nativeListParameter"></param>
        public ListAdapter(IList nativeListParameter)
        {
            // The list is held by reference, not copied; enumeration reads its live contents.
            nativeList = nativeListParameter;
        }
        #region IEnumerable<TReturn> Members

        /// <summary>
        /// Explicit implementation, so a generic foreach or LINQ goes through the casting
        /// enumerator and the public GetEnumerator stays untyped.
        /// </summary>
        IEnumerator<TReturn> IEnumerable<TReturn>.GetEnumerator()
        {
            // Items are cast lazily; an element not of TReturn throws InvalidCastException only
            // when it is reached.
            return new NativeListEnumerator<TReturn>(this.GetEnumerator());
        }

        #endregion
        #region IEnumerable Members
        /// <summary>
        /// Returns the enumerator for the native list 
        /// </summary>
        /// <returns></returns>
        public IEnumerator GetEnumerator()
        {
            return nativeList.GetEnumerator();
        }
        #endregion
    }
}
