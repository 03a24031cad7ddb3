using System;

namespace Thorlabs.Device.Shared.Common
{
    /// <summary>
    /// identifier for available device
    /// </summary>
    public class DeviceInfo
    {
        /// <summary>
        /// device serial number
        /// </summary>
        public String SerialNumber { get; set; }
        /// <summary>
        /// device model name
        /// </summary>
        public String Product { get; set; }

        /// <summary>
        /// device port number
        /// </summary>
        public String Port { get; set; }

        /// <summary>
        /// device manufactory name
        /// </summary>
        public String Manufactory { get; set; }
        /// <summary>
        /// function to create object
        /// </summary>
        public Func<Object> CreatePlugin { get; set; }

        /// <summary>
        /// Builds a quoted key/value text, e.g.
        /// SerialNumber:"123",Product:"X",Port:"COM3",Manufactory:"Y". Null fields show as empty
        /// quotes.
        /// </summary>
        public override string ToString()
        {
            return "SerialNumber:\"" + SerialNumber + "\"" +
                    ",Product:\"" + Product + "\"" +
                    ",Port:\"" + Port + "\"," +
                    "Manufactory:\"" + Manufactory + "\"";
        }
    }
}
