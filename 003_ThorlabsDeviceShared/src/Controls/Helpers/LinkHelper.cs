/*
 * Defines the Link attached property, which turns an element into a clickable link. Setting it
 * gives a FrameworkElement a hand cursor and hooks MouseLeftButtonDown, which passes the stored
 * string to Process.Start so the shell opens it as a URL or file.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Thorlabs.Device.Shared.Controls.Helpers
{
    public class LinkHelper : DependencyObject
    {
        public static readonly DependencyProperty LinkProperty = DependencyProperty.RegisterAttached("Link", typeof(string), typeof(LinkHelper), new PropertyMetadata(String.Empty, LinkPropertyChangedCallback));

        private static void LinkPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = d as UIElement;
            // Removing before adding keeps a single handler however often the value changes; the
            // handler stays attached even when the value is reset.
            element.MouseLeftButtonDown -= Element_MouseLeftButtonDown;
            element.MouseLeftButtonDown += Element_MouseLeftButtonDown;
            var value = d as FrameworkElement;
            if (value != null)
            {
                value.Cursor = Cursors.Hand;
            }
        }

        private static void Element_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Process.Start(new ProcessStartInfo(GetLink(sender as UIElement)));
        }

        public static void SetLink(UIElement element, string value)
        {
            element.SetValue(LinkProperty, value);
        }

        public static string GetLink(UIElement element)
        {
            return (string)element.GetValue(LinkProperty);
        }
    }
}
