using System;
using System.Configuration;
using System.IO;

namespace Thorlabs.Device.Shared
{
    /// <summary>
    /// Names, version, folders and options of the product, shared by the shell and the plug-in.
    /// </summary>
    public static class ThorlabsProduct
    {
        private static Configuration personalizationConfig;

        /// <summary>
        /// Also the name of the log folder and of the registry key under Software\Thorlabs.
        /// </summary>
        public static string ProductName => "LCC25";

        public static string ProductShortDisplayName => "LCC25";

        public static string ProductLongDisplayName => "LCC25 Liquid Crystal Controller";

        /// <summary>
        /// Every assembly of the program carries the same version.
        /// </summary>
        public static string Version => typeof(ThorlabsProduct).Assembly.GetName().Version.ToString();

        public static string ProductInfoUrl => "https://www.thorlabs.com";

        public static bool IsAllowMultiConnection => false;

        public static bool IsStandardRibbonButton => true;

        public static bool IsShowMenu => false;

        public static string WorkDirectory { get; set; }

        public static string InstallDirectory { get; set; }

        /// <summary>
        /// The user's own settings file, %LocalAppData%\Thorlabs\LCC25\Personalization.config,
        /// opened on first use.
        /// </summary>
        public static Configuration PersonalizationConfig
        {
            get
            {
                if (personalizationConfig == null)
                {
                    var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Thorlabs", ProductName);
                    Directory.CreateDirectory(folder);
                    var map = new ExeConfigurationFileMap { ExeConfigFilename = Path.Combine(folder, "Personalization.config") };
                    personalizationConfig = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
                }

                return personalizationConfig;
            }
        }
    }
}
