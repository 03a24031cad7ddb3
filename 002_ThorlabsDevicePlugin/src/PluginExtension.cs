/*
 * Prepares the WPF environment a plugin runs in, either as a standalone window or inside a host.
 * Init is the main entry: in hosted mode it runs a PluginBootstrapper, merges the Material theme
 * and applies the palette. In standalone mode it merges the theme named by
 * AppearanceConfiguration. Both modes then hook plugin localization into the language manager and
 * set the work and install directories. Everything it touches is process-wide:
 * Application.Current.Resources, the static palette, font metadata and the directory settings.
 * Dispose undoes only the merged resources.
 */
using System;
using CommonServiceLocator;
using Unity;
using System.Windows.Documents;
using System.Windows.Media;
using Prism.Unity;
using System.IO;
using System.Security.Policy;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using Telerik.Windows.Controls;
using System.Collections.Generic;
using System.Linq;
using Thorlabs.Device.Plugin.Localization;
using Thorlabs.Device.Plugin.Model;
using Thorlabs.Device.Plugin.ViewModel;
using Thorlabs.PluginInterfaces;
using Thorlabs.Device.Shared.Common;
using Thorlabs.Device.Shared.Localization;
using Thorlabs.Device.Shared;

namespace Thorlabs.Device.Plugin
{
  public class PluginExtension
  {
    static PluginExtension()
    {
    }

    /// <summary>
    /// Holds the container from the latest GetUnityContainer call; each call overwrites it.
    /// </summary>
    private static IUnityContainer unityContainer;

    /// <summary>
    /// Standalone mode expects the host to have configured ServiceLocator already; hosted mode
    /// builds its own container first. Either way the plugin localization listener is registered on
    /// every call.
    /// </summary>
    public static IUnityContainer GetUnityContainer(bool isStandAlone)
    {
      if (isStandAlone)
      {
        unityContainer = ServiceLocator.Current.GetInstance<IUnityContainer>();
      }
      else
      {
        // Run creates the Unity container and configures ServiceLocator, so it must come before
        // the GetInstance call below.
        PluginBootstrapper bootstrapper = new PluginBootstrapper();
        bootstrapper.Run();
        unityContainer = ServiceLocator.Current.GetInstance<IUnityContainer>();
        AppearanceConfiguration.SetRibbonAppearance(true);
        AppearanceConfiguration.SetShowHideMenu(false);
      }

      LocalizationManager.GetInstance().AddListener(PluginLocalizationService.GetInstance());
      return unityContainer;
    }

    /// <summary>
    /// Removes every merged dictionary from the application resources, including the theme
    /// dictionaries LoadTelerikResourceForPluginUI added; Init must run again before themed views
    /// are shown.
    /// </summary>
    public static void Dispose()
    {
      Application.Current.Resources.MergedDictionaries.Clear();
      // The font defaults set in SetPalette stay: WPF takes one metadata override per type and
      // keeps it for the life of the process.
    }

    /// <summary>
    /// LCCPlugin calls this before it resolves the container from ServiceLocator, which in hosted
    /// mode depends on the bootstrapper run here.
    /// </summary>
    public static void Init(bool isStandAlone)
    {

      if (isStandAlone)
      {
        // Standalone mode takes whatever theme is configured and leaves the palette and font
        // defaults untouched.
        LoadTelerikResourceForPluginUI(AppearanceConfiguration.ThemeName);
      }
      else
      {
        PluginBootstrapper bootstrapper = new PluginBootstrapper();
        bootstrapper.Run();
        LoadTelerikResourceForPluginUI("Material");
        SetPalette("Material");
        AppearanceConfiguration.SetRibbonAppearance(true);
      }

      LocalizationManager.GetInstance().AddListener(PluginLocalizationService.GetInstance());
      // Runs last, so the install directory follows the rules of the given mode.
      SetWorkDirectory(isStandAlone);
    }

    /// <summary>
    /// In hosted mode InstallDirectory keeps its previous value when the subkey is missing or
    /// AppPath is not an existing folder. A missing value converts to an empty string, and
    /// Directory.Exists returns false for that.
    /// </summary>
    public static void SetWorkDirectory(bool isStandAlone)
    {
      ThorlabsProduct.WorkDirectory = Environment.CurrentDirectory;
      if (isStandAlone)
      {
        ThorlabsProduct.InstallDirectory = Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
        return;
      }

      // Opens the 32-bit registry view of the local machine hive, so a 64-bit process reads the
      // same keys as a 32-bit one.
      using (var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
      using (var subKey = baseKey.OpenSubKey($@"Software\Thorlabs\{ThorlabsProduct.ProductName}"))
      {
        if (subKey != null)
        {
          var path = Convert.ToString(subKey.GetValue("AppPath"));
          if (Directory.Exists(path)) ThorlabsProduct.InstallDirectory = path;
        }
      }
    }

    /// <summary>
    /// Builds one pack URI per dictionary name. For example, themeName "Material" with
    /// "Telerik.Windows.Controls.xaml" gives
    /// "/Telerik.Windows.Themes.Material;component/Themes/Telerik.Windows.Controls.xaml". WPF
    /// searches merged dictionaries from the last added backwards, so later dictionaries win on
    /// duplicate keys.
    /// </summary>
    public static void LoadTelerikResourceForPluginUI(string themeName)
    {
      List<string> ResourcesName = new List<string>();
      ResourcesName.Add("System.Windows.xaml");
      ResourcesName.Add("Telerik.Windows.Controls.xaml");
      ResourcesName.Add("Telerik.Windows.Controls.Navigation.xaml");
      ResourcesName.Add("Telerik.Windows.Controls.Input.xaml");
      ResourcesName.Add("Telerik.Windows.Controls.RibbonView.xaml");
      ResourcesName.Add("Telerik.Windows.Controls.GridView.xaml");
      ResourcesName.Add("Telerik.Windows.Controls.Chart.xaml");

      foreach (var name in ResourcesName)
      {
        var themeSource =
            $@"/Telerik.Windows.Themes.{themeName};component/Themes/{name}";
        var res = new ResourceDictionary
        {
          Source = new Uri(themeSource, UriKind.RelativeOrAbsolute)
        };
        // Compared by source, as a new dictionary is never the same instance as a merged one.
        if (!Application.Current.Resources.MergedDictionaries.Any(d => d.Source == res.Source))
          Application.Current.Resources.MergedDictionaries.Add(res);
      }
      // The plugin's own style file is named from a fixed prefix, the theme name and
      // "Styles.xaml". It is added without the source check, so each call appends another copy.
      var newComponentSource = string.Format(@"/Thorlabs.Device.Plugin;component/Styles/{0}Styles.xaml", "Thorlabs" + themeName);
      var newComponentRes = new ResourceDictionary
      {
        Source = new Uri(newComponentSource, UriKind.RelativeOrAbsolute)
      };
      Application.Current.Resources.MergedDictionaries.Add(newComponentRes);

      // Font resources come from the controls assembly and do not depend on the theme.
      var themeResourcesFontsSource = @"/Telerik.Windows.Controls;component/Themes/FontResources.xaml";
      var themeResourcesFontsRes = new ResourceDictionary { Source = new Uri(themeResourcesFontsSource, UriKind.RelativeOrAbsolute) };
      Application.Current.Resources.MergedDictionaries.Add(themeResourcesFontsRes);

      //add Scichart Style
      var sciSource = @"/Thorlabs.Device.Plugin;component/Styles/SciDarkStyle.xaml";
      var sciRes = new ResourceDictionary
      {
        Source = new Uri(sciSource, UriKind.RelativeOrAbsolute)
      };
      // Added last, so these chart styles take precedence over any earlier dictionary that defines
      // the same keys.
      Application.Current.Resources.MergedDictionaries.Add(sciRes);

    }

    /// <summary>
    /// Sets global defaults for hosted mode: the fallback text font and the shared Material
    /// palette, which every Material-themed control in the process reads.
    /// </summary>
    public static void SetPalette(string themeName)
    {
      var font = new FontFamily("Segoe UI");
      // OverrideMetadata cannot run twice for the same type, so the type's current default, which
      // reflects an earlier override, is compared first.
      if (!TextElement.FontFamilyProperty.GetMetadata(typeof(TextElement)).DefaultValue.Equals(font))
        TextElement.FontFamilyProperty.OverrideMetadata(typeof(TextElement), new FrameworkPropertyMetadata(font));
      // Font metadata is kept per type, so TextBlock needs its own override in addition to
      // TextElement.
      if (!TextBlock.FontFamilyProperty.GetMetadata(typeof(TextBlock)).DefaultValue.Equals(font))
        TextBlock.FontFamilyProperty.OverrideMetadata(typeof(TextBlock), new FrameworkPropertyMetadata(font));
      // Colors are ARGB hex strings parsed by ColorConverter; a malformed string makes
      // ConvertFromString throw.
      MaterialPalette.Palette.AccentNormalColor = (Color)ColorConverter.ConvertFromString("#FF92D050");
      MaterialPalette.Palette.AccentHoverColor = (Color)ColorConverter.ConvertFromString("#FFE4F577");
      MaterialPalette.Palette.AccentPressedColor = (Color)ColorConverter.ConvertFromString("#FF8CBD18");
      MaterialPalette.Palette.DividerColor = (Color)ColorConverter.ConvertFromString("#40FFFFFF");
      MaterialPalette.Palette.DividerSolidColor = (Color)ColorConverter.ConvertFromString("#40FFFFFF");
      MaterialPalette.Palette.IconColor = (Color)ColorConverter.ConvertFromString("#FFF2F2F2");
      MaterialPalette.Palette.MainColor = (Color)ColorConverter.ConvertFromString("#FF252525");
      MaterialPalette.Palette.MarkerColor = (Color)ColorConverter.ConvertFromString("#FFFFFFFF");
      MaterialPalette.Palette.ValidationColor = (Color)ColorConverter.ConvertFromString("#FFD50000");
      MaterialPalette.Palette.ComplementaryColor = (Color)ColorConverter.ConvertFromString("#FF5F5F5F");
      MaterialPalette.Palette.AlternativeColor = (Color)ColorConverter.ConvertFromString("#FF3F3F3F");
      MaterialPalette.Palette.MarkerInvertedColor = (Color)ColorConverter.ConvertFromString("#FFFFFFFF");
      MaterialPalette.Palette.PrimaryColor = (Color)ColorConverter.ConvertFromString("#FF0D0D0D");
      MaterialPalette.Palette.PrimaryNormalColor = (Color)ColorConverter.ConvertFromString("#FF0086AF");
      MaterialPalette.Palette.PrimaryFocusColor = (Color)ColorConverter.ConvertFromString("#FF009fc4");
      MaterialPalette.Palette.PrimaryHoverColor = (Color)ColorConverter.ConvertFromString("#FF006F94");
      MaterialPalette.Palette.PrimaryPressedColor = (Color)ColorConverter.ConvertFromString("#FF005B70");
      MaterialPalette.Palette.RippleColor = (Color)ColorConverter.ConvertFromString("#FF000000");
      MaterialPalette.Palette.ReadOnlyBackgroundColor = (Color)ColorConverter.ConvertFromString("#FF404040");
      MaterialPalette.Palette.ReadOnlyBorderColor = (Color)ColorConverter.ConvertFromString("#FF7F7F7F");
      // Opacities are fractions between 0 and 1.
      MaterialPalette.Palette.PrimaryOpacity = 0.87;
      MaterialPalette.Palette.SecondaryOpacity = 0.54;
      MaterialPalette.Palette.DisabledOpacity = 0.26;
      MaterialPalette.Palette.DividerOpacity = 0.38;
      // Font sizes are in WPF device-independent units.
      MaterialPalette.Palette.FontSizeS = 10;
      MaterialPalette.Palette.FontSize = 12;
      MaterialPalette.Palette.FontSizeL = 14;
      // Uses the same font as the metadata overrides above, so palette-driven and default text
      // match.
      MaterialPalette.Palette.FontFamily = font;
    }
  }
}
