/*
 * Drives PoolingService through its life cycle with a 10 ms interval. Passes raise
 * PoolingExecuteEvent until StopPooling is called. A handler that marks a pass unsuccessful
 * triggers PoolingExecuteFailedEvent with its warning, and the loop then pauses until StartPooling
 * is called again. Dispose during a pass still lets that pass report. Wherever StopPooling could
 * block, it runs on a task with a timeout, so a hang fails the test instead of stalling the run.
 */
using System.Threading;
using System.Threading.Tasks;
using Thorlabs.Device.Shared.PoolingService;
using Xunit;

namespace Thorlabs.Device.Tests
{
    public class PoolingServiceTests
    {
        [Fact]
        public void PassesRepeatUntilStopped()
        {
            var service = new PoolingService();
            service.SetInterval(10);
            int passes = 0;
            // Interlocked is used because the test thread reads the counter while passes run.
            service.PoolingExecuteEvent += (s, e) => Interlocked.Increment(ref passes);

            // Nothing runs yet, so there is nothing to wait for.
            Assert.True(Task.Run(() => service.StopPooling()).Wait(5000));
            service.StartPooling();
            SpinWait.SpinUntil(() => passes >= 3, 5000);
            service.StopPooling();
            int afterStop = passes;
            // Gives any late pass time to appear; the count must not move after StopPooling
            // returns.
            Thread.Sleep(100);
            service.Dispose();

            Assert.True(afterStop >= 3);
            Assert.Equal(afterStop, passes);
        }

        [Fact]
        public void FailedPassRaisesFailedEventAndPausesUntilStarted()
        {
            var service = new PoolingService();
            service.SetInterval(10);
            int passes = 0;
            string message = null;
            service.PoolingExecuteEvent += (s, e) =>
            {
                // Only the first pass fails, so a second pass proves that the loop resumed.
                if (Interlocked.Increment(ref passes) == 1)
                {
                    e.IsExecutionSuccessful = false;
                    e.WarningMessage = "device lost";
                }
            };
            service.PoolingExecuteFailedEvent += (s, e) => message = e.Message;

            service.StartPooling();
            SpinWait.SpinUntil(() => message != null, 5000);
            // Waits past several intervals to confirm that no pass runs while the loop is paused.
            Thread.Sleep(100);
            Assert.Equal("device lost", message);
            Assert.Equal(1, passes);
            // The paused loop has no pass to finish.
            Assert.True(Task.Run(() => service.StopPooling()).Wait(5000));

            service.StartPooling();
            SpinWait.SpinUntil(() => passes >= 2, 5000);
            service.Dispose();
            Assert.True(passes >= 2);
        }

        [Fact]
        public void DisposeDuringAFailingPassLetsThePassFinish()
        {
            var service = new PoolingService();
            var inPass = new ManualResetEventSlim();
            var release = new ManualResetEventSlim();
            string message = null;
            service.PoolingExecuteEvent += (s, e) =>
            {
                inPass.Set();
                // Holds the pass open so that Dispose happens while the handler is still running.
                release.Wait();
                e.IsExecutionSuccessful = false;
                e.WarningMessage = "device lost";
            };
            service.PoolingExecuteFailedEvent += (s, e) => message = e.Message;

            service.StartPooling();
            Assert.True(inPass.Wait(5000));
            service.Dispose();
            release.Set();

            // The failure from the held pass is still reported after Dispose.
            Assert.True(SpinWait.SpinUntil(() => message != null, 5000));
        }
    }
}
