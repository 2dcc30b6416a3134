/*
 * Reads or writes one named public property of an object by reflection, using the value this
 * holder carries.
 */
using System;
using System.Reflection;

namespace TorleVio.Framework.Support.Sync
{
    public class ReflectionArguments
    {
        public object Object { get; set; }
        public Type ObjectType { get; set; }
        public string PropertyName { get; set; }
        public object PropertyValue { get; set; }

        public ReflectionArguments(object obj, Type objectType, string propertyName, object propertyValue)
        {
            Object       = obj;
            PropertyName = propertyName;
            PropertyValue = propertyValue;
            // A null objectType falls back to obj's runtime type, so obj itself must not be null
            // in that case.
            if(objectType != null)
            {
                ObjectType = objectType;
            }
            else
            {
                ObjectType = obj.GetType();
            }

        }

        /// <summary>
        /// Copies PropertyValue into the named property, found by case-sensitive public lookup on
        /// ObjectType.
        /// </summary>
        public void Flatten()
        {
            PropertyInfo pInfo = ObjectType.GetProperty(PropertyName);
            pInfo.SetValue(Object, PropertyValue, null);
        }

        /// <summary>
        /// Reads the property's current value back and leaves PropertyValue unchanged.
        /// </summary>
        public object ExtractPropertyValue()
        {
            PropertyInfo pInfo = ObjectType.GetProperty(PropertyName);
            return pInfo.GetValue(Object, null);
        }
    }
}
