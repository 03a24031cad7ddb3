// Stand-in for the Telerik UI for WPF library (not available here): only the members this program calls.
namespace Telerik.Windows.Automation.Peers
{
    public static class AutomationManager
    {
        public static bool UseDefaultHelpText { get; set; } = true;
    }
}
