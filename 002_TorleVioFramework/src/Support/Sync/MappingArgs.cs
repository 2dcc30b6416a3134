/*
 * Event data carrying one message string, which is fixed once the constructor sets it.
 */
using System;

namespace TorleVio.Framework.Support.Sync
{
    public class MappingArgs : EventArgs
    {
        public string Message { get; private set; }

        public MappingArgs(string message)
        {
            Message = message;
        }
    }
}
