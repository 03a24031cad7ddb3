using System;
using System.Threading;

namespace Thorlabs.Device.Shared.PoolingService
{
    public class PoolingExecuteEventArgs : EventArgs
    {
        public string WarningMessage { get; set; }
        public bool IsCanceled { get; set; }

        /// <summary>
        /// Defaults to true, so a handler only has to set it when a pass fails.
        /// </summary>
        public bool IsExecutionSuccessful { get; set; } = true;
    }

    public class PoolingExecuteFailedEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    /// <summary>
    /// Runs a background loop that raises PoolingExecuteEvent, sleeps for the interval, and repeats
    /// until paused, stopped or disposed.
    /// </summary>
    public class PoolingService : IPoolingService
    {
        public event PoolingExecuteEventHandler PoolingExecuteEvent;
        public event PoolingExecuteFailedEventHandler PoolingExecuteFailedEvent;
        readonly Thread poolingThread;
        /// <summary>
        /// In milliseconds, as passed to Thread.Sleep; 1000 gives one pass per second plus handler
        /// time.
        /// </summary>
        private int Interval = 1000;
        readonly ManualResetEvent poolingEve = new ManualResetEvent(false);
        readonly AutoResetEvent poolingStopEve= new AutoResetEvent(false);
        private bool isDisposed;
        private bool isStopPooling;

        public PoolingService()
        {
            poolingThread = new Thread(OnPooling);
        }

        private void OnPooling()
        {
            while (!isStopPooling)
            {
                // Blocks while the gate is reset, which is how StopPooling and failed passes pause
                // the loop.
                poolingEve.WaitOne();
                if(isStopPooling)
                {
                    break;
                }

                PoolingExecuteEventArgs eArgs = new PoolingExecuteEventArgs();

                PoolingExecuteEvent?.Invoke(this,eArgs);

                if(!eArgs.IsExecutionSuccessful)
                {
                    // A failed pass pauses the loop until StartPooling is called again.
                    poolingEve.Reset();
                    // StopPooling has no successful pass to wait for while the loop is paused.
                    poolingStopEve.Set();
                    PoolingExecuteFailedEvent?.Invoke(this, new PoolingExecuteFailedEventArgs() { Message=eArgs.WarningMessage});
                    continue;
                }

                Thread.Sleep(Interval);
                // Signals StopPooling that a successful pass, including its sleep, has completed.
                poolingStopEve.Set();
            }
            // Closed here, after the loop's last use, rather than by Dispose while a pass runs.
            poolingEve.Close();
        }

        public void CancelSinglePooling()
        {
            
        }

        public void Dispose()
        {
            if (isDisposed) return;

            isStopPooling = true;
            // Wakes the loop if it is paused so it can see the stop flag, exit and close the gate.
            poolingEve.Set();

            isDisposed = true;
        }

        public void SetInterval(int interval)
        {
            // Takes effect at the next sleep, not the one in progress.
            Interval = interval;
        }

        public void StartPooling()
        {
            if (isDisposed) return;

            // A thread can be started only once, so later calls only reopen the gate.
            if (poolingThread.ThreadState == ThreadState.Unstarted)
            {
                poolingThread.Start();
            }

            poolingEve.Set();
        }

        public void StopPooling()
        {
            // Before StartPooling no pass runs, so there is nothing to wait for.
            if (isDisposed || poolingThread.ThreadState == ThreadState.Unstarted) return;

            poolingEve.Reset();
            // Blocks until the current successful pass finishes its sleep.
            poolingStopEve.WaitOne();
        }

    }
}
