using System;
using System.Collections.Generic;

namespace TorleVio.Framework.Support
{
    public class Events
    {
        // One lock for every event, so the read, the combine and the write happen together.
        private static readonly object SyncRoot = new object();

        //threadsafe event handling.
        public static void AddEventHandler<TEventArgs>(ref EventHandler<TEventArgs> myEvent, EventHandler<TEventArgs> myHandler) where TEventArgs : EventArgs
        {
            // Delegates are immutable, so each Combine swaps in a new instance.
            lock (SyncRoot)
            {
                if (myEvent != null)
                    myEvent = (EventHandler<TEventArgs>)Delegate.Combine(myEvent, myHandler);
                else
                    myEvent = myHandler;
            }
        }

        //threadsafe event handling.
        public static void RemoveEventHandler<TEventArgs>(ref EventHandler<TEventArgs> myEvent, EventHandler<TEventArgs> myHandler) where TEventArgs : EventArgs
        {
            lock (SyncRoot)
            {
                // Delegate.Remove returns null when the last handler is removed, which sends the
                // next Add through the null branch.
                if (myEvent != null)
                    myEvent = (EventHandler<TEventArgs>)Delegate.Remove(myEvent, myHandler);
            }
        }

        //threadsafe event handling.
        public static void AddEventHandler(ref EventHandler myEvent, EventHandler myHandler)
        {
            lock (SyncRoot)
            {
                if (myEvent != null)
                    myEvent = (EventHandler)Delegate.Combine(myEvent, myHandler);
                else
                    myEvent = myHandler;
            }
        }

        //threadsafe event handling.
        public static void RemoveEventHandler(ref EventHandler myEvent, EventHandler myHandler)
        {
            lock (SyncRoot)
            {
                if (myEvent != null)
                    myEvent = (EventHandler)Delegate.Remove(myEvent, myHandler);
            }
        }
    }
}
