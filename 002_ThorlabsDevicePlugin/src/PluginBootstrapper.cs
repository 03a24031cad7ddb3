/*
 * Prism Unity bootstrapper type that PluginExtension runs to set up the container.
 */
using Prism.Unity;
using Unity;
using Thorlabs.Device.Shared.Localization;

namespace Thorlabs.Device.Plugin
{
  internal class PluginBootstrapper : UnityBootstrapper
  {
  }
}
