/*
 * Event data naming the field whose data-error information changed; the name stays settable after
 * construction.
 */
using System;


namespace TorleVio.Framework.LLBLGen
{
    public class DataErrorInfoChangedEventArgs : EventArgs
    {
        private string _fieldName;

        public DataErrorInfoChangedEventArgs(string argFieldName)
        {
            FieldName = argFieldName;
        }

        public string FieldName
        {
            get { return _fieldName; }
            set { _fieldName = value; }
        }

    }
}
