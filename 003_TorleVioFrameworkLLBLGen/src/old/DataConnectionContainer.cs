/*
 * Holds either a self-servicing transaction or an adapter, and ClassType records which constructor
 * was used. Dispose releases only the member that matches ClassType and then sets it to null. Both
 * properties can be set publicly, so whatever instance is held at Dispose time is the one that
 * gets disposed.
 */
using System;

namespace TorleVio.Framework.LLBLGen.old
{
    public class DataConnectionContainer : IDisposable
    {
        SD.LLBLGen.Pro.ORMSupportClasses.ITransaction myTransaction;

        public SD.LLBLGen.Pro.ORMSupportClasses.ITransaction Transaction
        {
            get { return myTransaction; }
            set { myTransaction = value; }
        }

        SD.LLBLGen.Pro.ORMSupportClasses.IDataAccessAdapter myAdapter;

        public SD.LLBLGen.Pro.ORMSupportClasses.IDataAccessAdapter Adapter
        {
            get { return myAdapter; }
            set { myAdapter = value; }
        }

        LLBLGenCommon.DataAccessType myClassType;

        public LLBLGenCommon.DataAccessType ClassType
        {
            get { return myClassType; }
            private set { myClassType = value; }
        }

        public DataConnectionContainer(SD.LLBLGen.Pro.ORMSupportClasses.ITransaction argTransaction)
        {
            this.Transaction = argTransaction;
            this.ClassType = LLBLGenCommon.DataAccessType.SelfServicing;
        }

        public DataConnectionContainer(SD.LLBLGen.Pro.ORMSupportClasses.IDataAccessAdapter argAdapter)
        {
            this.Adapter = argAdapter;
            this.ClassType = LLBLGenCommon.DataAccessType.Adapter;
        }

        public void Dispose()
        {

            // The branch follows ClassType, not which reference is set. A second Dispose call
            // therefore meets a null field and throws NullReferenceException.
            if (this.ClassType == LLBLGenCommon.DataAccessType.SelfServicing)
            {
                this.Transaction.Dispose();
                this.Transaction = null;
            }
            else
            {
                this.Adapter.Dispose();
                this.Adapter = null;
            }
        }

    }
}
