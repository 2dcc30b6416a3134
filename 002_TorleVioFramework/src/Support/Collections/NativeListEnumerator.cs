/*
 * Lets a non-generic enumerator be used as IEnumerator<T>. MoveNext and Reset pass straight
 * through. The generic Current casts each item to T, and the non-generic Current returns it
 * uncast.
 */
using System.Collections;
using System.Collections.Generic;

namespace TorleVio.Framework.Support.Collections
{
    /// <summary>
    /// Generic enumerator wrapping a non-generic enumerator,
    /// casting each item to the requested type.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class NativeListEnumerator<T> : IEnumerator<T>
    {
        private IEnumerator nativeEnumerator;
        public NativeListEnumerator(IEnumerator nativeEnumeratorParameter)
        {
            nativeEnumerator = nativeEnumeratorParameter;
        }
        #region IEnumerator<T> Members

        T IEnumerator<T>.Current
        {
            // An item that isn't a T throws InvalidCastException. A null item throws
            // NullReferenceException when T is a value type.
            get { return (T)nativeEnumerator.Current; }
        }


        public void Dispose()
        {
            // After Dispose the wrapped enumerator is gone, so MoveNext, Reset and Current throw
            // NullReferenceException.
            nativeEnumerator = null;
        }

        #endregion

        #region IEnumerator Members

        public bool MoveNext()
        {
            return nativeEnumerator.MoveNext();
        }

        public void Reset()
        {
            nativeEnumerator.Reset();
        }

        public object Current
        {
            get { return nativeEnumerator.Current; }
        }

        #endregion
    }
}
