using System;
using System.Collections.Generic;
using System.Linq;

namespace Thorlabs.Device.Shared.Localization
{
    /// <summary>
    /// Holds the program's language. SetLanguage passes it to every listening service and then
    /// raises LanguageChangedEvent, which updates the texts shown through LocalString.
    /// </summary>
    public class LocalizationManager
    {
        private static readonly LocalizationManager instance = new LocalizationManager();

        private readonly List<ILocalizationService> listeners = new List<ILocalizationService>();

        public event EventHandler<LanguageChangedEventArgs> LanguageChangedEvent;

        private LocalizationManager()
        {
        }

        public static LocalizationManager GetInstance()
        {
            return instance;
        }

        public IReadOnlyList<string> Languages { get; } = new[] { "en-US", "zh-CN" };

        public string CurrentLanguage { get; private set; } = "en-US";

        public void AddListener(ILocalizationService service)
        {
            listeners.Add(service);
        }

        /// <summary>
        /// Throws ArgumentException for a language not in Languages, changing nothing.
        /// </summary>
        public void SetLanguage(string language)
        {
            if (!Languages.Contains(language))
            {
                throw new ArgumentException("Unsupported language: " + language);
            }

            CurrentLanguage = language;
            foreach (var listener in listeners)
            {
                listener.SetLanguage(language);
            }

            LanguageChangedEvent?.Invoke(this, new LanguageChangedEventArgs { Language = language });
        }
    }
}
