using System.Collections.Generic;
using System.Globalization;
using System.Resources;

namespace Thorlabs.Device.Shared.Localization
{
    /// <summary>
    /// The text of a key is the string named like the enum member in the Properties/Resources of
    /// the assembly that defines the key enum, in the service's current language.
    /// </summary>
    public abstract class LocalizationServiceTemplate<TLocalizationKey> : ILocalizationService
    {
        private readonly ResourceManager resourceManager = new ResourceManager(
            typeof(TLocalizationKey).Assembly.GetName().Name + ".Properties.Resources",
            typeof(TLocalizationKey).Assembly);

        private CultureInfo culture = CultureInfo.GetCultureInfo(LocalizationManager.GetInstance().CurrentLanguage);

        public IReadOnlyList<string> Languages => LocalizationManager.GetInstance().Languages;

        public string CurrentLanguage => culture.Name;

        public string GetLocalizationString<TLocalizationKeyEnum>(TLocalizationKeyEnum key)
        {
            return resourceManager.GetString(key.ToString(), culture);
        }

        public void SetLanguage(string language)
        {
            culture = CultureInfo.GetCultureInfo(language);
        }
    }
}
