/*
 * Binds the shell's ShellLocalizationKey to the shared localization templates: ResiterService
 * stores a service for code lookups, and LocalString wraps LocalizationService's instance with an
 * optional key.
 */
namespace Thorlabs.Device.Shell.Localization
{
    using Thorlabs.Device.Shared.Localization;

    public class LocalizationShell : LocalizationClassTemplate<ShellLocalizationKey>
    {
        /// <summary>
        /// 注册动态获取资源的服务
        /// </summary>
        /// <param name="_service"></param>
        public static void ResiterService(ILocalizationService _service)
        {
            // The field belongs to the closed generic base type, so all users of it share the last
            // registered service.
            LocalizationClassTemplate<ShellLocalizationKey>.service = _service;
        }
    }

    public class LocalString : LocalizationExtensionTemplate<ShellLocalizationKey>
    {
        public LocalString()
            : base(LocalizationService.GetInstance())
        {
        }

        public LocalString(ShellLocalizationKey kind)
            : base(LocalizationService.GetInstance())
        {
            this.Kind = kind;
        }
    }
}
