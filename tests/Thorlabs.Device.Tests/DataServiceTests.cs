using System;
using System.Threading.Tasks;
using Thorlabs.Device.Shared.DeviceDataService;
using Xunit;

namespace Thorlabs.Device.Tests
{
    public class DataServiceTests
    {
        /// <summary>
        /// Opens the queue on a pretend handle, so a test can queue calls of its own.
        /// </summary>
        private class QueueProbe : DataService
        {
            public override int TryOpenDevice(string serialNo)
            {
                deviceHandle = 0;
                StartQueueThread();
                return 0;
            }

            public override int TryCloseDevice()
            {
                StopQueueThread();
                deviceHandle = -1;
                return 0;
            }

            public int Run(Func<object> func)
            {
                return invoke(func);
            }
        }

        [Fact]
        public void AThrowingCallFailsAndTheQueueGoesOn()
        {
            var probe = new QueueProbe();
            probe.TryOpenDevice("probe");
            var failing = Task.Run(() => probe.Run(() => { throw new InvalidOperationException("device call failed"); }));
            try
            {
                Assert.True(failing.Wait(5000));
                Assert.Equal(-1, failing.Result);
                Assert.Equal(7, probe.Run(() => 7));
            }
            finally
            {
                // While a call is still unanswered the queue thread is gone, and closing would wait for it.
                if (failing.IsCompleted)
                {
                    probe.TryCloseDevice();
                }
            }
        }
    }
}
