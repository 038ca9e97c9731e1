using System;

namespace ContentBroswer.Core
{
    /// <summary>
    /// Operation is a simple action wrapped as a delegate. An operation has a priority.
    /// 
    /// Operations are run by an OperationProcessor on its own thread.
    /// </summary>
    public class Operation : IComparable<Operation>
    {
        #region delegates
        /// <summary>
        /// The delegate type for all operations.
        /// </summary>
        /// <param name="data"> The data included with this operation. </param>
        public delegate void OperationDelegate(Object data);
        #endregion

        #region structures
        /// <summary>
        /// The state of an operation.
        /// </summary>
        public enum OperationStatus
        {
            /// <summary>
            /// Eg. in constructor
            /// </summary>
            Created,
            /// <summary>
            /// Has been added to a queue, about to be run
            /// </summary>
            Pending, 
             /// <summary>
            /// Currently being executed
            /// </summary>
            InProgress, 
            /// <summary>
            /// Finished
            /// </summary>
            Completed, 
            /// <summary>
            /// Terminated before completion
            /// </summary>
            Aborted, 
        };
        #endregion

        #region members
        /// <summary>
        /// The delegate which is called to execute the operation.
        /// </summary>
        private OperationDelegate m_Delegate;

        /// <summary>
        /// The data associated with the operation.
        /// </summary>
        private Object m_Data;

        /// <summary>
        /// Priority set at construction time
        /// </summary>
        private int m_iPriority;

        /// <summary>
        /// Status of item
        /// </summary>
        private OperationStatus m_Status;
        #endregion

        #region construction
        /// <summary>
        /// Leaves delegate and data null and priority zero. Status starts as Created, the first
        /// enum member, and Run does nothing until Delegate is set.
        /// </summary>
        public Operation()
        {
        }

        /// <summary>
        /// Status stays Created until EnqueueOperation sets it to Pending. The processor only runs
        /// operations that are still Pending when they are dequeued.
        /// </summary>
        public Operation(OperationDelegate handler, object data, int iPriority)
        {
            m_Delegate = handler;
            m_Data = data;
            m_iPriority = iPriority;
        }

        #endregion

        #region properties
        /// <summary>
        /// Get or sets the data associated with the operation.
        /// </summary>
        public Object Data
        {
            get { return m_Data; }
            set { m_Data = value; }
        }


        /// <summary>
        /// Gets or sets the delegate used to run the operation.
        /// </summary>
        public OperationDelegate Delegate
        {
            get { return m_Delegate; }
            set { m_Delegate = value; }
        }


        /// <summary>
        /// Priority of the operation. Values should be positive.
        /// </summary>
        public Int32 Priority
        {
            get { return m_iPriority; }
        }


        /// <summary>
        /// Status of the operation.
        /// </summary>
        public OperationStatus Status
        {
            get { return m_Status; }
            set { m_Status = value; }
        }
        #endregion

        #region * methods *
        /// <summary>
        /// Runs the operation by invoking its delegate with its data.
        /// </summary>
        public void Run()
        {

            // A null delegate makes Run a no-op rather than an error, and the processor still
            // marks such an operation Completed.
            if (Delegate != null)
            {
                Delegate(Data);
            }
        }

        #endregion


        #region  * IComparable<Operation> *
        /// <summary>
        /// Sorts a queue in ascending priority order so the highest priority operation is at the end and
        /// the cost of removing it is low.
        /// </summary>
        /// <param name="rhs"></param>
        /// <returns></returns>

       public int CompareTo(Operation rhs)
        {
            // The sign of the difference gives the order. Priorities 2 and 5 give -3, so 2 sorts
            // first and 5 ends nearer the end of the list, where DequeueOperation takes from. rhs
            // must not be null.
            return m_iPriority - rhs.m_iPriority;
        }

        #endregion
    }
}
