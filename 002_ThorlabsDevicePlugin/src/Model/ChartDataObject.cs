/*
 * Pairs one time value with one voltage value as a single sample.
 */
namespace Thorlabs.Device.Plugin.Model
{
    public class ChartDataObject
    {
        public double Time
        {
            get;
            set;
        }

        public double Voltage
        {
            get;
            set;
        }
    }
}
