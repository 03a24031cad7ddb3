using System.Threading;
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
            service.PoolingExecuteEvent += (s, e) => Interlocked.Increment(ref passes);

            service.StartPooling();
            SpinWait.SpinUntil(() => passes >= 3, 5000);
            service.StopPooling();
            int afterStop = passes;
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
                if (Interlocked.Increment(ref passes) == 1)
                {
                    e.IsExecutionSuccessful = false;
                    e.WarningMessage = "device lost";
                }
            };
            service.PoolingExecuteFailedEvent += (s, e) => message = e.Message;

            service.StartPooling();
            SpinWait.SpinUntil(() => message != null, 5000);
            Thread.Sleep(100);
            Assert.Equal("device lost", message);
            Assert.Equal(1, passes);

            service.StartPooling();
            SpinWait.SpinUntil(() => passes >= 2, 5000);
            service.Dispose();
            Assert.True(passes >= 2);
        }
    }
}
