// Stand-in for the Telerik UI for WPF library (not available here): only the members this program calls.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls")]
