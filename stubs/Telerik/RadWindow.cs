// Stand-in for the Telerik UI for WPF library (not available here): only the members this program calls.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace Telerik.Windows.Controls
{
    /// <summary>Event data of <see cref="RadWindow.Closed"/>.</summary>
    public class WindowClosedEventArgs : EventArgs
    {
    }

    /// <summary>Settings of <see cref="RadWindow.Alert"/>.</summary>
    public class DialogParameters
    {
        public object Content { get; set; }
        public ContentControl Owner { get; set; }
        public object Header { get; set; }
        public object OkButtonContent { get; set; }
    }

    /// <summary>A window whose content is shown inside a host <see cref="Window"/> created when it is shown.</summary>
    public class RadWindow : HeaderedContentControl
    {
        private Window _host;
        private bool _modal;
        private bool? _dialogResult;
        private double _savedWidth = double.NaN;
        private double _savedHeight = double.NaN;

        static RadWindow()
        {
            // Use the plain ContentControl template (content only); the header is shown as the host's title.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RadWindow), new FrameworkPropertyMetadata(typeof(ContentControl)));
        }

        public event EventHandler<WindowClosedEventArgs> Closed;

        public ContentControl Owner { get; set; }

        public bool? DialogResult
        {
            get { return _dialogResult; }
            set
            {
                _dialogResult = value;
                if (_host != null && _modal)
                    _host.DialogResult = value; // closes the modal host
            }
        }

        public void Show()
        {
            if (_host != null)
            {
                _host.Activate();
                return;
            }
            _dialogResult = null;
            _modal = false;
            CreateHost().Show();
        }

        /// <summary>
        /// This stub blocks until the host window closes, since WPF's Window.ShowDialog does;
        /// Telerik's RadWindow.ShowDialog returns at once, and the result is read when Closed is
        /// raised.
        /// </summary>
        public void ShowDialog()
        {
            if (_host != null)
                throw new InvalidOperationException("The window is already shown.");
            _dialogResult = null;
            _modal = true;
            CreateHost().ShowDialog();
        }

        public void Close()
        {
            if (_host != null)
                _host.Close();
        }

        /// <summary>Shows a modal message window with the given content and an OK button.</summary>
        public static void Alert(DialogParameters p)
        {
            if (p == null)
                throw new ArgumentNullException(nameof(p));
            var window = new RadWindow { Header = p.Header, Owner = p.Owner };
            var message = p.Content is string text
                ? (object)new TextBlock { Text = text, TextWrapping = TextWrapping.Wrap, MaxWidth = 400 }
                : p.Content;
            var ok = new RadButton
            {
                Content = p.OkButtonContent ?? "OK",
                IsDefault = true,
                MinWidth = 75,
                Margin = new Thickness(0, 12, 0, 0),
                HorizontalAlignment = HorizontalAlignment.Right
            };
            ok.Click += (s, e) => window.DialogResult = true;
            var panel = new StackPanel { Margin = new Thickness(12), MinWidth = 200 };
            panel.Children.Add(new ContentControl { Content = message });
            panel.Children.Add(ok);
            window.Content = panel;
            window.ShowDialog();
        }

        protected override void OnHeaderChanged(object oldHeader, object newHeader)
        {
            base.OnHeaderChanged(oldHeader, newHeader);
            if (_host != null)
                _host.Title = Convert.ToString(newHeader) ?? string.Empty;
        }

        /// <summary>
        /// The content is shown in a plain WPF Window with the system's frame and title bar,
        /// whereas Telerik's RadWindow draws its own frame and header.
        /// </summary>
        private Window CreateHost()
        {
            var host = new Window { Title = Convert.ToString(Header) ?? string.Empty };

            // The host takes the RadWindow's size; the RadWindow itself then fills the host's client area.
            _savedWidth = Width;
            _savedHeight = Height;
            bool hasWidth = !double.IsNaN(_savedWidth);
            bool hasHeight = !double.IsNaN(_savedHeight);
            if (hasWidth)
            {
                host.Width = _savedWidth;
                Width = double.NaN;
            }
            if (hasHeight)
            {
                host.Height = _savedHeight;
                Height = double.NaN;
            }
            if (!hasWidth && !hasHeight)
                host.SizeToContent = SizeToContent.WidthAndHeight;
            else if (!hasWidth)
                host.SizeToContent = SizeToContent.Width;
            else if (!hasHeight)
                host.SizeToContent = SizeToContent.Height;

            Window ownerWindow = Owner != null ? Window.GetWindow(Owner) : null;
            if (ownerWindow != null && new WindowInteropHelper(ownerWindow).Handle != IntPtr.Zero)
            {
                host.Owner = ownerWindow;
                host.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else
            {
                host.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }

            host.Content = this;
            host.Closed += OnHostClosed;
            _host = host;
            return host;
        }

        private void OnHostClosed(object sender, EventArgs e)
        {
            var host = (Window)sender;
            host.Closed -= OnHostClosed;
            if (_modal && _dialogResult == null)
                _dialogResult = host.DialogResult; // e.g. set by an IsCancel button
            host.Content = null;
            _host = null;
            if (!double.IsNaN(_savedWidth) && double.IsNaN(Width))
                Width = _savedWidth;
            if (!double.IsNaN(_savedHeight) && double.IsNaN(Height))
                Height = _savedHeight;

            var handler = Closed;
            if (handler != null)
                handler(this, new WindowClosedEventArgs());
        }
    }
}
