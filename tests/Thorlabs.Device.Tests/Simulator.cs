using System;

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
    }
}
