using System;
using Thorlabs.Device.Plugin.Model;

namespace Thorlabs.Device.Tests
{
    /// <summary>
    /// Chooses the devices the simulated native library lists.
    /// </summary>
    internal static class Simulator
    {
        public static void Attach(params string[] serials)
        {
            Environment.SetEnvironmentVariable("LCC25_SIM_SERIALS", string.Join(",", serials));
        }

        /// <summary>
        /// Runs the test on a data service opened on the only attached device SIM-A, then closes it.
        /// </summary>
        public static void WithOpenDevice(Action<LCCDataService> test)
        {
            Attach("SIM-A");
            var dataService = new LCCDataService();
            dataService.TryOpenDevice("SIM-A");
            try
            {
                test(dataService);
            }
            finally
            {
                dataService.TryCloseDevice();
            }
        }
    }
}
