// Stand-in for the SciChart WPF library (not available here): only the members this program calls.
using System.Collections.Generic;
using System.Windows;

namespace Abt.Controls.SciChart
{
    public enum RangeMode
    {
        ZoomToFit
    }

    /// <summary>Keeps theme dictionaries by name and merges one into an element's resources.</summary>
    public static class ThemeManager
    {
        private static readonly Dictionary<string, ResourceDictionary> Themes = new Dictionary<string, ResourceDictionary>();

        // The dictionary an earlier SetTheme merged into the element.
        private static readonly DependencyProperty AppliedThemeProperty = DependencyProperty.RegisterAttached(
            "AppliedTheme", typeof(ResourceDictionary), typeof(ThemeManager), new PropertyMetadata(null));

        public static void AddTheme(string name, ResourceDictionary dictionary)
        {
            lock (Themes)
                Themes[name] = dictionary;
        }

        public static void SetTheme(DependencyObject element, string name)
        {
            var fe = element as FrameworkElement;
            if (fe == null)
                return;
            var old = (ResourceDictionary)fe.GetValue(AppliedThemeProperty);
            if (old != null)
            {
                fe.Resources.MergedDictionaries.Remove(old);
                fe.ClearValue(AppliedThemeProperty);
            }
            ResourceDictionary theme;
            lock (Themes)
                Themes.TryGetValue(name ?? string.Empty, out theme);
            if (theme != null)
            {
                fe.Resources.MergedDictionaries.Add(theme);
                fe.SetValue(AppliedThemeProperty, theme);
            }
        }
    }
}
