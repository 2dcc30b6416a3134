/*
 * Declares an event for changed validation error information on a field, and a method that raises
 * it by field name.
 */
using System;

namespace TorleVio.Framework.LLBLGen
{
    public interface IDataErrorInfoChanged
    {
        event DataErrorInfoChangedEventHandler DataErrorInfoChanged;
        void OnDataErrorInfoChanged(String FieldName);
    }
}
