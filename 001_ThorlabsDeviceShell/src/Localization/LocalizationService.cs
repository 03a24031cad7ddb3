namespace Thorlabs.Device.Shell.Localization
{
    using Thorlabs.Device.Shared.Localization;

    /// <summary>
    /// The shell's texts, from its Properties/Resources in the current language.
    /// </summary>
    public class LocalizationService : LocalizationServiceTemplate<ShellLocalizationKey>
    {
        private static readonly LocalizationService instance;

        private LocalizationService()
        {
        }

        /// <summary>
        /// Registers the single instance with LocalizationShell on first use of the class.
        /// </summary>
        static LocalizationService()
        {
            instance = new LocalizationService();
            LocalizationShell.ResiterService(instance);
        }

        public static LocalizationService GetInstance()
        {
            return instance;
        }
    }
}
