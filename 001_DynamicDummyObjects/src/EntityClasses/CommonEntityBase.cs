/*
 * Abstract base for the generated entities that gives each instance its own Guid, exposed only
 * through the explicit ICalculableEntity implementation.
 */
using System;
using Obtics.Collections;

namespace DynamicDummyObjects.EntityClasses
{
    [Serializable]
    [Obtics.ObticsEqualityComparerAttribute(typeof(ObticsEntityComparer))]
    public abstract class CommonEntityBase : SD.LLBLGen.Pro.ORMSupportClasses.EntityBase2, ICalculableEntity
    {
        public CommonEntityBase() : base() { }
        public CommonEntityBase(string name) : base(name) { }
        protected CommonEntityBase(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }

        /// <summary>
        /// The initializer runs for every constructor shown, the deserialization one included, so
        /// each constructed object draws a fresh Guid.
        /// </summary>
        private System.Guid _UniqueInstanceID = System.Guid.NewGuid();
        Guid ICalculableEntity.UniqueInstanceID { get { return _UniqueInstanceID; } }
    }
}
