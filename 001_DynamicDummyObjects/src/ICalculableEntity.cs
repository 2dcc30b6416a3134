using System;

namespace DynamicDummyObjects
{
    /// <summary>
    /// The ICalculableEntity interface reflects all properties and methods that are required by the Obtics project for calculator functionality 
    /// </summary>
    public interface ICalculableEntity
    {
        /// <summary>
        /// A Guid that uniquely identifies a type instance as it is calculated 
        /// </summary>
        Guid UniqueInstanceID { get;}
    }
}
