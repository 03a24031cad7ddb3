namespace Thorlabs.Device.Plugin.Common
{
    public enum ExternalEnable
    {
        Internal = 0,
        External = 1,
    }

    /// <summary>
    /// Start always switches the device to Modulation before running a sequence.
    /// </summary>
    public enum LCCOutputMode
    {
        Modulation = 0,
        OUT_V1 = 1,
        OUT_V2 = 2,
    }

    /// <summary>
    /// Start compares these values against the number returned by GetOutputEnable, so the numbers
    /// must match the device.
    /// </summary>
    public enum OutputEnable
    {
        Disabled = 0,
        Enabled = 1,
    }
}
