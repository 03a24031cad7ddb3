/*
 * Checks that a language switch made through the shared LocalizationManager reaches both the
 * plug-in and shell text services and raises LanguageChangedEvent, and that an unknown language
 * throws while leaving the current language and texts as they were. The constructor registers both
 * services as listeners of the singleton manager before each test, and Dispose sets en-US again
 * afterwards, so every test leaves the shared singletons in English.
 */
using System;
using Thorlabs.Device.Plugin.Localization;
using Thorlabs.Device.Shared.Localization;
using Thorlabs.Device.Shell.Localization;
using Xunit;

namespace Thorlabs.Device.Tests
{
    public class LocalizationTests : IDisposable
    {
        private readonly LocalizationManager manager = LocalizationManager.GetInstance();
        private readonly PluginLocalizationService pluginTexts = PluginLocalizationService.GetInstance();
        private readonly LocalizationService shellTexts = LocalizationService.GetInstance();

        public LocalizationTests()
        {
            // As the plug-in's start and the shell's bootstrapper do.
            manager.AddListener(pluginTexts);
            manager.AddListener(shellTexts);
        }

        public void Dispose()
        {
            manager.SetLanguage("en-US");
        }

        [Fact]
        public void SwitchingLanguageChangesPluginAndShellTexts()
        {
            // English is set first so that the texts captured here are English, whatever language
            // an earlier test left behind; the asserts below compare the zh-CN texts against
            // these.
            manager.SetLanguage("en-US");
            var english = pluginTexts.GetLocalizationString(PluginLocalizationKey.Save);
            var englishShell = shellTexts.GetLocalizationString(ShellLocalizationKey.ConnectRibbonButton);
            string announced = null;
            EventHandler<LanguageChangedEventArgs> handler = (s, e) => announced = e.Language;
            manager.LanguageChangedEvent += handler;

            manager.SetLanguage("zh-CN");
            // The handler is removed at once because the manager is a singleton shared by all
            // tests; left attached, later language switches would keep writing into this test's
            // local.
            manager.LanguageChangedEvent -= handler;

            Assert.Equal("zh-CN", announced);
            Assert.Equal("zh-CN", pluginTexts.CurrentLanguage);
            Assert.False(string.IsNullOrEmpty(pluginTexts.GetLocalizationString(PluginLocalizationKey.Save)));
            Assert.NotEqual(english, pluginTexts.GetLocalizationString(PluginLocalizationKey.Save));
            Assert.NotEqual(englishShell, shellTexts.GetLocalizationString(ShellLocalizationKey.ConnectRibbonButton));
        }

        [Fact]
        public void UnknownLanguageThrowsAndChangesNothing()
        {
            // zh-CN is set first so the check below can tell that the failed call left a
            // non-default language and its texts in place.
            manager.SetLanguage("zh-CN");
            var text = pluginTexts.GetLocalizationString(PluginLocalizationKey.Start);

            Assert.Throws<ArgumentException>(() => manager.SetLanguage("fr-FR"));

            Assert.Equal("zh-CN", manager.CurrentLanguage);
            Assert.Equal(text, pluginTexts.GetLocalizationString(PluginLocalizationKey.Start));
        }
    }
}
