/*
 * Walks up the visual tree from an element and returns the first ancestor matching a predicate, or
 * null once the root is passed.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace Thorlabs.Device.Shared.Controls.Helpers
{
    public static class VisualTreeHelperExtension
    {
        /// <summary>
        /// Find a parent of current object
        /// </summary>
        /// <param name="currentObj"></param>
        /// <param name="checkMethod">Condition to check</param>
        /// <returns></returns>
        public static DependencyObject FindParent(DependencyObject currentObj, Func<DependencyObject, bool> checkMethod)
        {
            // The start object is never tested itself, and recursion depth grows with tree depth.
            var obj = VisualTreeHelper.GetParent(currentObj);

            if (obj == null)
            {
                return null;
            }

            if (checkMethod(obj))
            {
                return obj;
            }

            return FindParent(obj, checkMethod);
        }
    }
}
