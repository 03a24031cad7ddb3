/*
 * Defines a two-value mode enumeration, Normal as 0 and Sequence as 1; the file holds no other
 * code.
 */
using System.Windows;
using Unity;
using Microsoft.Win32;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Mvvm;

using Telerik.Windows.Controls;

using Thorlabs.Device.Plugin.Common;
using Thorlabs.Device.Plugin.Localization;
using Thorlabs.Device.Plugin.Model;
using Thorlabs.Device.Shared.Common;
using Thorlabs.Device.Shared.Helper;

namespace Thorlabs.Device.Plugin.ViewModel
{
    public enum LCCSoftwareMode
    {
        Normal = 0,
        Sequence = 1,
    }
}
