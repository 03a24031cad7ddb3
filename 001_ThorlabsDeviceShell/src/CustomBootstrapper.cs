/*
 * Builds the application shell under Prism's Unity bootstrapper: CreateShell chooses the Telerik
 * theme and palette, settles the UI language, registers the localization manager and resolves
 * MainWindow, and InitializeShell then shows that window. The persisted Settings.Default values
 * Language and ColorStyle drive all of this, and the chart themes are only added and applied once
 * the main window raises Loaded.
 */
using System;
using System.Configuration;
using System.Windows;
using Thorlabs.Device.Shell.Infrastructure;
using Prism.Unity;
using Unity;
using Thorlabs.Device.Shared.Common;
using Thorlabs.Device.Shared.Localization;
using Thorlabs.Device.Shell.View;
using Telerik.Windows.Controls;
using Abt.Controls.SciChart;
using Thorlabs.Device.Shell.Localization;
using Thorlabs.Device.Shell.Properties;

namespace Thorlabs.Device.Shell
{
    class CustomBootstrapper : UnityBootstrapper
    {
        private MainWindow mainWindow;

        /// <summary>
        /// Prism calls this before InitializeShell, so the theme and language are set before
        /// MainWindow is resolved.
        /// </summary>
        protected override DependencyObject CreateShell()
        {
           
            var themeName = ConfigurationManager.AppSettings["TelerikTheme"];
            // Any value other than exactly Material or Fluent, including a missing key (null),
            // falls back to Material.
            if (themeName != "Material" && themeName != "Fluent")
            {
                themeName = "Material";
            }
            this.SetCurrentTheme(themeName);

            var localizationManager = LocalizationManager.GetInstance();
            localizationManager.AddListener(LocalizationService.GetInstance());
            // On first run the saved language is empty, so the manager's current language becomes
            // the stored preference.
            if (string.IsNullOrEmpty(Settings.Default.Language))
            {
                Settings.Default.Language = localizationManager.CurrentLanguage;
                Settings.Default.Save();
            }
            if (Settings.Default.Language != localizationManager.CurrentLanguage)
            {
                // If the saved language cannot be set, the first listed language is used and saved
                // in its place.
                try
                {
                    localizationManager.SetLanguage(Settings.Default.Language);
                }
                catch
                {
                    localizationManager.SetLanguage(localizationManager.Languages[0]);
                    Settings.Default.Language = localizationManager.CurrentLanguage;
                    Settings.Default.Save();
                }
            }
            // Registered as an instance so later resolutions return this configured manager.
            Container.RegisterInstance(localizationManager);

            this.mainWindow = Container.Resolve<MainWindow>();
            // Runs on load: ColorStyle "Dark" selects ThorlabsDark, and any other value selects
            // ThorlabsLight.
            this.mainWindow.Loaded += (_, __) =>
            {
                var darkResourceDictionary = new ResourceDictionary { Source = new Uri("./Styles/SciDarkStyle.xaml", UriKind.RelativeOrAbsolute) };
                var lightResourceDictionary = new ResourceDictionary { Source = new Uri("./Styles/SciLightStyle.xaml", UriKind.RelativeOrAbsolute) };
                ThemeManager.AddTheme("ThorlabsDark", darkResourceDictionary);
                ThemeManager.AddTheme("ThorlabsLight", lightResourceDictionary);

                if (Settings.Default.ColorStyle == "Dark")
                {
                    ThemeManager.SetTheme(Application.Current.MainWindow, "ThorlabsDark");
                }
                else
                {
                    ThemeManager.SetTheme(Application.Current.MainWindow, "ThorlabsLight");
                }
            };
            return this.mainWindow;
        }

        /// <summary>
        /// Only ColorStyle "Dark" gives the dark palette; any other value gives the light one.
        /// </summary>
        private void SetCurrentTheme(string themeName)
        {
            AppearanceConfiguration.ThemeName = themeName;
            if (themeName == "Material")
            {
                ApplicationTheme.SetMaterialFontFamily();
                if (Settings.Default.ColorStyle == "Dark")
                {
                    ApplicationTheme.SetMaterialColorStyle(MaterialColorStyle.Dark);
                }
                else
                {
                    ApplicationTheme.SetMaterialColorStyle(MaterialColorStyle.Light);                
                }
            }
            else if(themeName == "Fluent")
            {
                ApplicationTheme.SetFluentFontFamily();
                if (Settings.Default.ColorStyle == "Dark")
                {
                    ApplicationTheme.SetFluentColorStyle(FluentColorStyle.Dark);
                }
                else
                {
                    ApplicationTheme.SetFluentColorStyle(FluentColorStyle.Light);                
                }
            }
        }

        protected override void InitializeShell()
        {
            // CreateEntry runs before the window is shown, and the cast requires the shell from
            // CreateShell to be a RadWindow.
            CommonServices.GetInstance().CreateEntry();
            ((RadWindow)this.Shell).Show();
        }

        protected override void InitializeModules()
        {
            base.InitializeModules();
        }
    }
}
