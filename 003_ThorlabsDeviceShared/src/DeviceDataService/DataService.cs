using System;
using System.Collections.Concurrent;
using System.Threading;
using Thorlabs.Device.Shared.Helper;

namespace Thorlabs.Device.Shared.DeviceDataService
{
    /// <summary>
    /// Runs every device call on one queue thread so calls reach the device one at a time, in
    /// order.
    /// </summary>
    public abstract class DataService
    {
        /// <summary>
        /// A handle of -1 means no device is open.
        /// </summary>
        public bool IsConnected { get { return deviceHandle >= 0; } }

        public string SerialNO { get; protected set; }

        private bool isDisposed;
        private readonly ManualResetEvent queueStopEve = new ManualResetEvent(true);
        protected AutoResetEvent autoResetEve;

        private Thread queueThread;
        protected int deviceHandle = -1;


        /// <summary>
        /// try open device
        /// </summary>
        /// <param name="serialNo">target device serial no</param>
        /// <returns></returns>
        public abstract int TryOpenDevice(string serialNo);

        /// <summary>
        /// try close device
        /// </summary>
        /// <returns></returns>
        public abstract int TryCloseDevice();

        protected ConcurrentQueue<ExecutionObject> SerialQueue;

        public DataService()
        {
            SerialQueue = new ConcurrentQueue<ExecutionObject>();
        }

        private void QueueExecution()
        {
            ExecutionObject execution = null;
            // Lets StopQueueThread wait for this loop to exit.
            queueStopEve.Reset();
            while (!isDisposed)
            {
                autoResetEve.WaitOne();

                if (isDisposed) break;

                // One wake can stand for several Set calls on the auto-reset event, so every
                // queued item is drained before waiting again.
                while (SerialQueue.TryDequeue(out execution))
                {
                    execution.Invoke();
                }
            }
            queueStopEve.Set();

        }

        protected void StartQueueThread()
        {
            // Restarting first stops any live thread, so at most one queue thread runs.
            if (queueThread != null && queueThread.IsAlive)
            {
                StopQueueThread();
            }

            isDisposed = false;

            // Each start gets a new event, because StopQueueThread disposes the previous one.
            autoResetEve = new AutoResetEvent(false);
            queueThread = new Thread(QueueExecution);
            queueThread.Start();
        }

        protected void StopQueueThread()
        {
            if (!isDisposed)
            {
                isDisposed = true;

                autoResetEve.Set();
                queueStopEve.WaitOne();
                // Disposed only after the queue thread has stopped waiting on it.
                autoResetEve.Dispose();

                queueThread = null;

                // Items still queued are dropped without being run, and their callers are
                // released with a failed result.
                while (!SerialQueue.IsEmpty)
                {
                    ExecutionObject execution;
                    if (SerialQueue.TryDequeue(out execution))
                    {
                        execution.Cancel();
                    }
                }
            }
        }

        /// <summary>
        /// invoke the func with a queue
        /// </summary>
        /// <param name="func">target func</param>
        /// <returns></returns>
        protected int invoke(Func<object> func)
        {
            // Returns -1 when disposed or not connected; otherwise blocks the caller until the
            // queue thread has run func.
            if (isDisposed) return -1;

            ExecutionObject execution = new ExecutionObject(func);

            if (!IsConnected || deviceHandle < 0) return -1;

            SerialQueue.Enqueue(execution);
            autoResetEve.Set();

            // func must return a boxed int, or this cast throws.
            return (int)execution.WaitResult();
        }

        /// <summary>
        /// enqueue the async task without waiting for result
        /// </summary>
        /// <param name="func"></param>
        protected void invokeAsync(Func<object> func)
        {
            // Unlike invoke, this throws when disposed, yet silently drops the call when not
            // connected.
            if (isDisposed) throw new Exception("Data service was disposed!");

            ExecutionObject execution = new ExecutionObject(func);

            if (!IsConnected || deviceHandle < 0) return;

            SerialQueue.Enqueue(execution);
            autoResetEve.Set();
        }
    }



    /// <summary>
    /// Carries one queued call and lets a single waiter block until the queue thread has run it.
    /// </summary>
    public class ExecutionObject
    {
        public Func<object> ExecutionFunc { get; private set; }

        public object Result { get; private set; }

        private readonly AutoResetEvent autoResetEve = new AutoResetEvent(false);

        public ExecutionObject(Func<object> target)
        {
            ExecutionFunc = target;
        }

        public void Invoke()
        {
            // A call that throws gives the failed result -1, so the waiting caller is still
            // released and the queue thread goes on.
            try
            {
                Result = ExecutionFunc.Invoke();
            }
            catch (Exception e)
            {
                LogHelper.Error(e.Message);
                Result = -1;
            }
            autoResetEve.Set();
        }

        /// <summary>
        /// Releases the waiter with the failed result -1 without running the call.
        /// </summary>
        public void Cancel()
        {
            Result = -1;
            autoResetEve.Set();
        }

        public object WaitResult()
        {
            // Returns only after Invoke or Cancel has stored the result.
            autoResetEve.WaitOne();
            autoResetEve.Dispose();
            return Result;
        }
    }

    /// <summary>
    /// Function action attribute, for adding meta infomation
    /// </summary>
    public class ExportActionAttribute : Attribute
    {
        /// <summary>
        /// the data unit the property or get method reference to
        /// </summary>
        public string Unit { get; set; }
    }

    /// <summary>
    /// Function parameter attribute, for adding meta information
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
    public class ParameterAttribute : Attribute
    {
        /// <summary>
        /// the parameter's name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// max possible value
        /// </summary>
        public double Max { get; set; }

        /// <summary>
        /// min possible value
        /// </summary>
        public double Min { get; set; }

        /// <summary>
        /// the data unit the property or get method reference to
        /// </summary>
        public string Unit { get; set; }
    }
}
