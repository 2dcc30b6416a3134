/*
 * Carries the entity that was just fetched to EntityFetchedEventHandler handlers. The
 * parameterless constructor leaves FetchedEntity null.
 */
using System;
using SD.LLBLGen.Pro.ORMSupportClasses;

namespace TorleVio.Framework.LLBLGen
{
    public class FetchedEntityEventArgs : EventArgs
    {
        public FetchedEntityEventArgs(IEntityCore fetchedEntity)
        {
            FetchedEntity = fetchedEntity;
        }

        public FetchedEntityEventArgs()
        { }

        public IEntityCore FetchedEntity { get; private set; }
    }
}
