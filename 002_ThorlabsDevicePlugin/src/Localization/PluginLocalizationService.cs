/*
 * Holds one process-wide localization service for plugin keys, which GetInstance returns and the
 * shell receives on creation.
 */
using Thorlabs.Device.Shared.Localization;

namespace Thorlabs.Device.Plugin.Localization
{
    public class PluginLocalizationService: LocalizationServiceTemplate<PluginLocalizationKey>
    {
        private static readonly PluginLocalizationService instance;
        private PluginLocalizationService()
        {
            
        }

        /// <summary>
        /// Runs on the first use of this class, so PluginLocalizationShell has no service until
        /// some code touches this class.
        /// </summary>
        static PluginLocalizationService()
        {
            instance = new PluginLocalizationService();
            PluginLocalizationShell.ResiterService(instance);
        }

        public static PluginLocalizationService GetInstance()
        {
            return instance;
        }
    }
}
