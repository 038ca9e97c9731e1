using System.Threading;
using System;
using System.Collections.Generic;

namespace ContentBroswer.Core
{
    /// <summary>
    /// Threading model. Runs operations on a single background thread.
    /// </summary>
    public class OperationProcessor
    {
        #region fields
        /// <summary>
        /// The type of item queue that is used.
        /// </summary>
        public enum TASK_QUEUE_TYPE
        {
            /// <summary>
            /// The worker always removes from the end of the list, so these types differ only in
            /// where EnqueueOperation inserts.
            /// </summary>
            FIFO = 0, // First in, first out, used as a queue.
            LIFO = 1, // Last in, first out, used as a stack.
            PRIORITY = 2, // sorted by priority, highest first.
        };

        /// <summary>
        /// This queue holds operations asynchronously in the background.
        /// </summary>
        private List<Operation> m_Operations = new List<Operation>();

        /// <summary>
        /// Background thread created by the constructor.
        /// </summary>
       private Thread m_ExecutionThread;

        /// <summary>
        /// Flag to indicate system termination. 
        /// </summary>
        private volatile int m_iTerminate;

        /// <summary>
        /// Event used to sleep the thread until a op is pushed.
        /// </summary>
        private AutoResetEvent m_WakeupEvent = new AutoResetEvent(false);

        /// <summary>
        /// The queue type.
        /// </summary>
        private TASK_QUEUE_TYPE m_QueueType = TASK_QUEUE_TYPE.PRIORITY;
        #endregion

        #region construction
        /// <summary>
        /// Default constructor. 
        /// </summary>
        public OperationProcessor()
        {
            // The worker starts at once and blocks on the wakeup event. As a background thread it
            // does not keep the process alive.
            m_ExecutionThread = new Thread(new ThreadStart(ExecutionThread));
            m_ExecutionThread.Priority = ThreadPriority.Normal;
            m_ExecutionThread.IsBackground = true;
            m_ExecutionThread.Start();
        }


        public OperationProcessor(ThreadPriority priority,TASK_QUEUE_TYPE queueType)
        {
            m_QueueType = queueType;
            m_ExecutionThread = new Thread(new ThreadStart(ExecutionThread));
            m_ExecutionThread.Priority = priority;
            m_ExecutionThread.IsBackground = true;
            m_ExecutionThread.Start();
        }

        #endregion

        #region properties

        /// <summary>
        /// Task Queue type.
        /// </summary>
        public TASK_QUEUE_TYPE QueueType
        {
            get { return m_QueueType; }
        }

        #endregion


        #region * methods *
        /// <summary>
        /// Enqueue an operation
        /// </summary>
        /// <param name="operation"></param>
        public void EnqueueOperation(Operation operation)
        {
            // Once Terminate has been called, new operations are dropped silently, as are null
            // operations.
            if (m_iTerminate != 0 || operation == null) return;

            lock (m_Operations)
            {
                // Pending is what lets the worker run it. Setting Status to anything else before
                // it is dequeued, such as Aborted, makes the worker skip it.
                operation.Status = Operation.OperationStatus.Pending;
                switch (QueueType)
                {
                    case TASK_QUEUE_TYPE.FIFO:
                        // Dequeue takes the last element, so inserting at the front gives
                        // first-in, first-out order.
                        m_Operations.Insert(0, operation);
                        break;
                    case TASK_QUEUE_TYPE.LIFO:
                        m_Operations.Add(operation);
                        break;
                    case TASK_QUEUE_TYPE.PRIORITY:
                        // CompareTo keeps the list ascending by priority. With equal priorities
                        // BinarySearch may return any matching index, so order among equals is not
                        // guaranteed.
                        int iIdx = m_Operations.BinarySearch(operation);
                        // A negative result is the complement of the insertion point. For example,
                        // -3 means insert at index 2.
                        if (iIdx < 0) iIdx = ~iIdx;
                        m_Operations.Insert(iIdx, operation);
                        break;
                }
            }
            // An AutoResetEvent keeps a signal until a waiter consumes it, so an enqueue just
            // before the worker calls WaitOne is not lost.
            m_WakeupEvent.Set();
        }


        /// <summary>
        /// Dequeue an item according the queue type.
        /// </summary>
        /// <returns></returns>
        protected Operation DequeueOperation()
        {
            Operation operation = null;
            lock (m_Operations)
            {
                // Returns null when the list is empty.
                int iIndex = m_Operations.Count - 1;
                if (iIndex >= 0)
                {
                    operation = m_Operations[iIndex];
                    m_Operations.RemoveAt(iIndex);
                }
            }
            return operation;
        }

        public void Terminate()
        {

            // Only the first caller shuts down. Later calls return at once without waiting.
            if (Interlocked.CompareExchange(ref m_iTerminate, 1, 0) == 0)
            {
                // Without this signal a worker blocked in WaitOne would never see the flag, and
                // Join would never return.
                m_WakeupEvent.Set();
                m_ExecutionThread.Join();
                m_ExecutionThread = null;
 
            }
        }

        /// <summary>
        /// The execution thread looks for and runs operations while available.
        /// </summary>
        private void ExecutionThread()
        {
            while (m_iTerminate == 0)
            {
                // One signal can stand for several enqueues, so the inner loop drains the whole
                // list before waiting again. Operations still queued at Terminate therefore run
                // before Join returns.
                m_WakeupEvent.WaitOne();

                Operation op = DequeueOperation();
                while (op != null)
                {
                    // Operations whose status was changed after enqueue are removed without
                    // running.
                    if (op.Status == Operation.OperationStatus.Pending)
                    {
                        op.Status = Operation.OperationStatus.InProgress;
                        // A delegate that throws marks its operation aborted, and the thread goes
                        // on with the next one.
                        try
                        {
                            op.Run();
                            op.Status = Operation.OperationStatus.Completed;
                        }
                        catch (Exception)
                        {
                            op.Status = Operation.OperationStatus.Aborted;
                        }
                    }

                    op = DequeueOperation();
                }
            }
        }
        #endregion
    }
}
