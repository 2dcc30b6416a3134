using System;
using System.Collections.Generic;

namespace TorleVio.Framework.Support
{
    public class Events
    {
        //threadsafe event handling.
        public static void AddEventHandler<TEventArgs>(ref EventHandler<TEventArgs> myEvent, EventHandler<TEventArgs> myHandler) where TEventArgs : EventArgs
        {
            // Delegates are immutable, so each Combine swaps in a new instance; the lock is taken
            // on the old instance.
            if (myEvent != null)
            {
                // Callers that read myEvent at different moments can lock different objects, so
                // the lock does not hold the whole read-modify-write together.
                lock (myEvent)
                    myEvent = (EventHandler<TEventArgs>)Delegate.Combine(myEvent, myHandler);
            }
            else
                myEvent = myHandler;
        }

        //threadsafe event handling.
        public static void RemoveEventHandler<TEventArgs>(ref EventHandler<TEventArgs> myEvent, EventHandler<TEventArgs> myHandler) where TEventArgs : EventArgs
        {
            if (myEvent != null)
            {
                // Delegate.Remove returns null when the last handler is removed, which sends the
                // next Add through the null branch.
                lock (myEvent)
                    myEvent = (EventHandler<TEventArgs>)Delegate.Remove(myEvent, myHandler);
            }
        }

        //threadsafe event handling.
        public static void AddEventHandler(ref EventHandler myEvent, EventHandler myHandler)
        {
            if (myEvent != null)
            {
                lock (myEvent)
                    myEvent = (EventHandler)Delegate.Combine(myEvent, myHandler);
            }
            else
                myEvent = myHandler;
        }

        //threadsafe event handling.
        public static void RemoveEventHandler(ref EventHandler myEvent, EventHandler myHandler)
        {
            if (myEvent != null)
            {
                lock (myEvent)
                    myEvent = (EventHandler)Delegate.Remove(myEvent, myHandler);
            }
        }
    }
}
