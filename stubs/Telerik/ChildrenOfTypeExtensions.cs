// Stand-in for the Telerik UI for WPF library (not available here): only the members this program calls.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Telerik.Windows.Controls
{
    public static class ChildrenOfTypeExtensions
    {
        /// <summary>All visual descendants of the element that are of type T, depth first.</summary>
        public static IEnumerable<T> ChildrenOfType<T>(this DependencyObject element) where T : DependencyObject
        {
            if (element == null)
                yield break;
            int count = VisualTreeHelper.GetChildrenCount(element);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(element, i);
                T match = child as T;
                if (match != null)
                    yield return match;
                foreach (T descendant in ChildrenOfType<T>(child))
                    yield return descendant;
            }
        }
    }
}
