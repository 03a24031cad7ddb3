/*
 * Passes the plugin's single localization service to the base template; the second constructor
 * also sets Kind to the given PluginLocalizationKey.
 */
namespace Thorlabs.Device.Plugin.Localization
{
    using Shared.Localization;

    public class LocalString : LocalizationExtensionTemplate<PluginLocalizationKey>
    {
        public LocalString() : base(PluginLocalizationService.GetInstance())
        {
        }

        public LocalString(PluginLocalizationKey kind) : base(PluginLocalizationService.GetInstance())
        {
            this.Kind = kind;
        }
    }
}
