// Stand-in for the Telerik UI for WPF library (not available here): only the members this program calls.
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    public class RadButton : Button
    {
    }
}

namespace Telerik.Windows.Controls.RibbonView
{
    public enum ButtonSize
    {
        Small,
        Large
    }
}
