using Telerik.Windows.Controls.GridView;

namespace Thorlabs.Device.Plugin.Model
{
    /// <summary>
    /// The parameter types match SeqItem's ushort Index and float Voltage.
    /// </summary>
    public delegate void ItemUpdated(ushort index, float vol);
}
