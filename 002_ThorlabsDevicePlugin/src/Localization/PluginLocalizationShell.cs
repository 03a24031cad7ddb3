/*
 * Stores the service passed to ResiterService in the static service field from the base template,
 * replacing any earlier one.
 */
using Thorlabs.Device.Shared.Localization;

namespace Thorlabs.Device.Plugin.Localization
{
    public class PluginLocalizationShell: LocalizationClassTemplate<PluginLocalizationKey>
    {
        public static void ResiterService(ILocalizationService _service)
        {
            PluginLocalizationShell.service = _service;
        }
    }
}
