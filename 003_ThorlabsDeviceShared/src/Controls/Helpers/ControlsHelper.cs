/*
 * Defines the LostFocusOnEnter attached property, which makes pressing Return give up keyboard
 * focus. Setting it true hooks a KeyDown handler on the element. On Return the handler tries
 * moving focus to the first, then the last, then the next element of its scope, each step only
 * while the key's source still holds focus. If the source keeps focus after all three, it finds
 * the nearest focusable ContentControl ancestor with VisualTreeHelperExtension.FindParent, focuses
 * it and clears keyboard focus.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Thorlabs.Device.Shared.Controls.Helpers
{
    /// <summary>
    /// Helper class for controls
    /// </summary>
    public static class ControlsHelper
    {
        #region LostFocusOnEnterProperty
        /// <summary>
        /// Defaults to false, and the callback runs on each change of the value.
        /// </summary>
        public static readonly DependencyProperty LostFocusOnEnterProperty =
                                                          DependencyProperty.RegisterAttached("LostFocusOnEnter", typeof(bool), typeof(ControlsHelper), new FrameworkPropertyMetadata(false, LostFocusOnEnterPropertyChangedCallback));
        public static bool GetLostFocusOnEnter(UIElement element)
        {
            return (bool)element.GetValue(LostFocusOnEnterProperty);
        }

        public static void SetLostFocusOnEnter(UIElement element, bool value)
        {
            element.SetValue(LostFocusOnEnterProperty, value);
        }

        private static void LostFocusOnEnterPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Removed first, so the handler is attached once and only while the value is true.
            (sender as UIElement).KeyDown -= Element_KeyDown;
            if ((bool)e.NewValue)
            {
                (sender as UIElement).KeyDown += Element_KeyDown;
            }
        }

        private static void Element_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Return)
            {
                return;
            }
            // OriginalSource is the element that received the key, which can be a child of the
            // element carrying the property.
            var element = e.OriginalSource as UIElement;
            element.MoveFocus(new TraversalRequest(FocusNavigationDirection.First));

            // Still focused means the previous move found no target, so the next direction is
            // tried.
            if (element.IsFocused)
            {
                element.MoveFocus(new TraversalRequest(FocusNavigationDirection.Last));
            }

            if (element.IsFocused)
            {
                element.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                // Focusing a ContentControl ancestor gives focus a place to leave the source
                // before ClearFocus; if none is found, nothing more happens.
                var parent = VisualTreeHelperExtension.FindParent(element, CheckParentFocusable);
                if (parent != null)
                {
                    (parent as UIElement).Focus();
                    Keyboard.ClearFocus();
                }
            }
        }

        /// <summary>
        /// Condition passed to FindParent: true only for a ContentControl whose Focusable is true.
        /// </summary>
        private static bool CheckParentFocusable(DependencyObject obj)
        {
            var contentControl = obj as ContentControl;
            if (contentControl != null && contentControl.Focusable)
            {
                return true;
            }
            return false;
        }
        #endregion LostFocusOnEnterProperty
    }
}
